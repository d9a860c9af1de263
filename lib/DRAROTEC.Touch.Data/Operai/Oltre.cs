using System;
using System.Text;
using Res = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data.DAL
{
   /// <summary>Reads the items of the screens again from the Oltre database.</summary>
   public static partial class Oltre
   {
      /// <summary>
      /// Reads the worker again from the database he was loaded from. False with the message when he has been
      /// deleted, or with the error.
      /// </summary>
      public static bool Refresh(Operaio2 op, StringBuilder sbErrors, string strBoDescr)
      {
         if (op.Db == null)
            return true;
         try
         {
            if (op.Db.Query(DbTarget.Oltre, "SELECT " + HandleData.OperaiColumns + " WHERE O.OpeKey = @p0 AND O.IsCancellato = 0",
                            r => HandleData.ReadOperaio(r, op, op.Db), op.OpeKey).Count > 0)
               return true;
            sbErrors.Append(Res.USRMSGTXT_DATO_NON_TROVATO.Replace(Res.APPSTR_PLACEHOLDER_PARAM1, strBoDescr + " - " + op.OpeNome));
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
