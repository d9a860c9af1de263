namespace DRAROTEC.Touch.Resources.Properties
{
   /// <summary>The texts of workers and tasks.</summary>
   public static partial class Resources
   {
      public static string USRMSGTXT_IMG_NON_VALIDA { get { return "Il file ##PARAM1## non è un'immagine valida."; } }
   }
}
