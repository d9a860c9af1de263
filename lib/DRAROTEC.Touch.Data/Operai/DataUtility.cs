using System.Collections.Generic;
using System.Text;
using DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.Data.Utility
{
   public static class DataUtility
   {
      /// <summary>Separates the SQL of a command from the values of its parameters @p0, @p1, ...</summary>
      internal const char CmdValuesSeparator = '\u001F';

      /// <summary>
      /// The delete command for correspondence rows, for HandleData.DeleteCorrId. The text is the SQL with the
      /// parameters @p0, @p1, ... followed by their values, each after CmdValuesSeparator: the values never go into
      /// the SQL.
      /// </summary>
      public static string GetCorrIdSqlCmd(CorrIdSqlCmdTypes cmdType, CorrAssociazioneTypes tipo, string strId0, string strId1 = "", string strId2 = "")
      {
         List<object> values = new List<object>();
         string strWhere = GetTipiWhere(tipo, values);
         switch (cmdType)
         {
            case CorrIdSqlCmdTypes.BY_CHILD_ID:
               strWhere += " AND Id1 = @p" + values.Count;
               values.Add(strId1 ?? "");
               break;
            case CorrIdSqlCmdTypes.AssociazioniTerminaleLavoro:
               strWhere += " AND Id2 = @p" + values.Count;
               values.Add(strId2 ?? "");
               break;
            default:
               strWhere += " AND Id0 = @p" + values.Count;
               values.Add(strId0 ?? "");
               break;
         }
         StringBuilder sbCmd = new StringBuilder("DELETE FROM CorrispondenzeId WHERE ").Append(strWhere);
         foreach (object value in values)
            sbCmd.Append(CmdValuesSeparator).Append(value);
         return sbCmd.ToString();
      }

      /// <summary>"Tipo IN (@p..)" for the kinds of row that the association stands for; their values go to values.</summary>
      internal static string GetTipiWhere(CorrAssociazioneTypes tipo, List<object> values)
      {
         List<CorrAssociazioneTypes> tipi = new List<CorrAssociazioneTypes>();
         if (tipo == CorrAssociazioneTypes.AssociazioneOperaioTerm)
         {
            tipi.Add(CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA);
            tipi.Add(CorrAssociazioneTypes.OPERAIO_LAVORAZIONI);
         }
         else
            tipi.Add(tipo);
         StringBuilder sb = new StringBuilder("Tipo IN (");
         for (int i = 0; i < tipi.Count; i++)
         {
            sb.Append(i > 0 ? ", @p" : "@p").Append(values.Count);
            values.Add((int)tipi[i]);
         }
         return sb.Append(")").ToString();
      }
   }
}
