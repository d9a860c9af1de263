/*
 * Filters typed and pasted input alike: GetTextAfterInput builds the text as it would read after
 * the change, and IsValid decides whether the change may happen. A rejected keystroke is marked
 * handled and a rejected paste is cancelled.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAROTEC.Windows.Controls.ExtendedControls
{
   /// <summary>A TextBox that accepts only digits and one decimal separator.</summary>
   public class NumericTextBox : TextBox
   {
      public NumericTextBox()
      {
         DataObject.AddPastingHandler(this, OnPasting);
      }

      protected override void OnPreviewTextInput(TextCompositionEventArgs e)
      {
         // Handled stops the character before the TextBox inserts it.
         if (!IsValid(GetTextAfterInput(e.Text)))
            e.Handled = true;
         base.OnPreviewTextInput(e);
      }

      private void OnPasting(object sender, DataObjectPastingEventArgs e)
      {
         string strPasted = e.DataObject.GetData(typeof(string)) as string;
         // Anything that is not a string, or that would make the text invalid, cancels the paste.
         if (strPasted == null || !IsValid(GetTextAfterInput(strPasted)))
            e.CancelCommand();
      }

      private string GetTextAfterInput(string strInput)
      {
         string strText = this.Text ?? string.Empty;
         // Clamped, so that Remove cannot throw for a selection past the end of the text.
         int iStart = System.Math.Min(this.SelectionStart, strText.Length);
         int iLen = System.Math.Min(this.SelectionLength, strText.Length - iStart);
         // For example, Text "12" with the caret at 1 and input "." gives "1.2".
         return strText.Remove(iStart, iLen).Insert(iStart, strInput);
      }

      private static bool IsValid(string strText)
      {
         // '.' and ',' both count toward the single separator; an empty text passes.
         return strText.All(c => char.IsDigit(c) || c == ',' || c == '.')
                && strText.Count(c => c == ',' || c == '.') <= 1;
      }
   }
}
