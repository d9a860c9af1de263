/*
 * Italian messages refusing to delete a department, work type or unit of measure still in use, and
 * one for a deleted item; ##PARAM1## marks where the item goes.
 */
namespace DRAROTEC.Touch.Resources.Properties
{
   /// <summary>The texts of departments, work types, Industry 4.0 resources and units of measure.</summary>
   public static partial class Resources
   {
      public static string USRMSGTXT_REPARTO_IN_USO { get { return "Il reparto ##PARAM1## non può essere eliminato: ci sono lavorazioni nel reparto."; } }
      public static string USRMSGTXT_TIPOLAV_IN_USO { get { return "La tipologia di lavorazione ##PARAM1## non può essere eliminata: ci sono lavorazioni in corso di questa tipologia."; } }
      public static string USRMSGTXT_UNIMIS_IN_USO { get { return "L'unità di misura ##PARAM1## non può essere eliminata: è usata da un sensore."; } }
      /// <summary>
      /// Oltre.Refresh fills ##PARAM1## with the item description, " - " and the worker's name.
      /// </summary>
      public static string USRMSGTXT_DATO_NON_TROVATO { get { return "##PARAM1## non trovato: è stato eliminato."; } }
   }
}
