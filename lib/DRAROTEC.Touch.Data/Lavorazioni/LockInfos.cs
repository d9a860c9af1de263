using System;
using System.Collections.Generic;
using System.Text;

namespace DRAROTEC.Touch.Data
{
   /// <summary>Who holds the locks that refused a lock attempt (table Blocchi), to tell the user.</summary>
   public partial class LockInfos
   {
      public class LockInfo
      {
         public string Tipo { get; set; } = "";
         public string Utente { get; set; } = "";
         public string Macchina { get; set; } = "";
         public DateTime DataOra { get; set; }
      }

      public List<LockInfo> Items { get; } = new List<LockInfo>();

      /// <summary>One line a lock: "what: user (machine) since date time", labels and values in the given colours.</summary>
      public string GetLockInfoHtmlText(string strLabelColorName, string strTextColorName)
      {
         StringBuilder sb = new StringBuilder();
         foreach (LockInfo info in Items)
         {
            sb.AppendHtmlLine();
            sb.Append((info.Tipo + ": ").ToHTMLColoredLabel(strLabelColorName));
            sb.Append((info.Utente + " (" + info.Macchina + ") " + info.DataOra.ToString("g")).ToHTMLColoredLabel(strTextColorName));
         }
         return sb.ToString();
      }
   }
}
