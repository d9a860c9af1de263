/*
 * Italian texts that describe the clock-in filters (start dates, vehicle, plate, none) and the
 * result of exporting attendance hours.
 */
namespace DRAROTEC.Touch.Resources.Properties
{
   /// <summary>The texts of the clock-ins (filters of PageTimbrature, export to Selesta).</summary>
   public static partial class Resources
   {
      public static string APPSTR_TIMBR_FILTRO_DATA { get { return "inizio dal ##PARAM1## al ##PARAM2##"; } }
      public static string APPSTR_TIMBR_FILTRO_VEICOLO { get { return "veicolo: ##PARAM1##"; } }
      public static string APPSTR_TIMBR_FILTRO_TARGA { get { return "targa: ##PARAM1##"; } }
      public static string APPSTR_TIMBR_NESSUN_FILTRO { get { return "nessun filtro"; } }
      /// <summary>
      /// ##PARAM2## comes first in the sentence; Replace works by marker, so each value still lands
      /// in its own place.
      /// </summary>
      public static string USRMSGTXT_SELESTA_EXPORT_OK { get { return "Esportate in Selesta (##PARAM2##) ##PARAM1## timbrature."; } }
      public static string USRMSGTXT_SELESTA_NIENTE { get { return "Nessuna nuova ora di presenza da esportare in Selesta."; } }
   }
}
