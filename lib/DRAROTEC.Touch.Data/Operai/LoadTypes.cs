namespace DRAROTEC.Touch.Data
{
   /// <summary>What a load reads: every item, or the jobs of one kind.</summary>
   public enum LoadTypes
   {
      ALL,
      ONLY_WITH_COMMESSE_PRODUZIONI_CODES,
      Commesse,
      ByCategory,
      PersonalData,
      CommesseDirette,
      CommesseInGestioneTintoFlow
   }
}
