using System.Text;

namespace DRAROTEC.Touch.Data
{
   /// <summary>
   /// Text helpers. The message boxes show a small HTML-like markup: a coloured label is
   /// &lt;font color="NAME"&gt;text&lt;/font&gt; and a new line is &lt;br/&gt;.
   /// </summary>
   public static class StringExtensions
   {
      public static bool IsEmpty(this string strValue) { return string.IsNullOrEmpty(strValue); }
      public static bool IsNotEmpty(this string strValue) { return !string.IsNullOrEmpty(strValue); }

      public static string ToHTMLColoredLabel(this string strText, string strColorName)
      {
         return string.Format("<font color=\"{0}\">{1}</font>", strColorName, strText);
      }

      public static StringBuilder AppendHtmlLine(this StringBuilder sb)
      {
         return sb.Append("<br/>");
      }
   }
}
