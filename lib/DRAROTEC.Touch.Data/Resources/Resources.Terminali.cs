namespace DRAROTEC.Touch.Resources.Properties
{
   /// <summary>The texts of the on/off choices for all the terminals.</summary>
   public static partial class Resources
   {
      public static string APPSTR_ITEM_ON { get { return "Abilitato"; } }
      public static string APPSTR_ITEM_OFF { get { return "Disabilitato"; } }
   }
}
