/*
 * Italian messages of the job windows that assign photos and show a practice's spare-parts order.
 */
namespace DRAROTEC.Touch.Resources.Properties
{
   /// <summary>I testi delle finestre della commessa (foto, ordine ricambi).</summary>
   public static partial class Resources
   {
      /// <summary>
      /// Matches LoadOrdineRicambi, which returns false with no message when a practice has no
      /// order.
      /// </summary>
      public static string USRMSGTXT_NO_ORDINE_RICAMBI { get { return "Nessun ordine ricambi per questa pratica."; } }
      public static string USRMSGTXT_NO_CARTELLA_FOTO { get { return "La cartella delle foto da assegnare non esiste: indicarla nelle opzioni foto (Utility)."; } }
      public static string USRMSGTXT_SEL_FOTO_E_COMMESSA { get { return "Selezionare le foto e la commessa a cui assegnarle."; } }
      /// <summary>
      /// ##PARAM1## takes the count, ##PARAM2## the practice.
      /// </summary>
      public static string USRMSGTXT_FOTO_ASSEGNATE { get { return "##PARAM1## foto assegnate alla pratica ##PARAM2##."; } }
   }
}
