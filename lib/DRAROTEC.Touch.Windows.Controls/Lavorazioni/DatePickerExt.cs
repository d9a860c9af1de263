using System.Windows.Controls;

namespace DRAROTEC.Touch.Windows.Controls
{
   /// <summary>
   /// The date picker of the job window. A date typed as text is taken when the picker loses the focus, so that
   /// an explicit UpdateSource of SelectedDate (LavorazioneWnd's OK) sees it.
   /// </summary>
   public class DatePickerExt : DatePicker
   {
      public DatePickerExt()
      {
         LostKeyboardFocus += (s, e) =>
         {
            System.DateTime dt;
            if (!IsKeyboardFocusWithin && !string.IsNullOrWhiteSpace(Text) && System.DateTime.TryParse(Text, out dt) && SelectedDate != dt.Date)
               SelectedDate = dt.Date;
         };
      }
   }
}
