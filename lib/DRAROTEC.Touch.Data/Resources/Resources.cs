namespace DRAROTEC.Touch.Resources.Properties
{
   /// <summary>The program's texts (Italian), as the screens of the first version name them.</summary>
   public static partial class Resources
   {
      public static string APPSTR_PLACEHOLDER_PARAM1 { get { return "##PARAM1##"; } }
      public static string APPSTR_PLACEHOLDER_PARAM2 { get { return "##PARAM2##"; } }
      public static string USRMSGTXT_MEM_FAILED { get { return "Memorizzazione non riuscita."; } }
   }
}
