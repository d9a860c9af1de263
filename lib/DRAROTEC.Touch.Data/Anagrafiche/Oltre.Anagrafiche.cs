using System;
using System.Text;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data.DAL
{
   public static partial class Oltre
   {
      /// <summary>
      /// Reads the resource again from the database it was loaded from. False with the message when it has been
      /// deleted, or with the error.
      /// </summary>
      public static bool Refresh(RisorsaI40 ris, StringBuilder sbErrors, string strBoDescr)
      {
         if (ris.Db == null)
            return true;
         try
         {
            if (ris.Db.Query(DbTarget.Oltre, HandleData.SELECT_RISORSE_I40 + " WHERE Ris40Cod = @p0;",
                             rdr => HandleData.ReadRisorsaI40(rdr, ris, ris.Db), ris.Ris40Cod).Count > 0)
               return true;
            sbErrors.Append(Resx.USRMSGTXT_DATO_NON_TROVATO.Replace(Resx.APPSTR_PLACEHOLDER_PARAM1, strBoDescr + " - " + ris.Descrizione));
            return false;
         }
         catch (Exception ex)
         {
            sbErrors.Append(ex.Message);
            return false;
         }
      }
   }
}
