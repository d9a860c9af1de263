// Stand-in for the Xceed DatePicker of Xceed.Wpf.Controls (v6.7), built on WPF's TextBox: SelectedDate is edited as
// text in the current culture, date and time (the clock-in cells need both). Text that is not a date sets
// HasValidationError and marks the SelectedDate binding invalid.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.Controls
{
   public class DatePicker : TextBox
   {
      public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
         "SelectedDate", typeof(DateTime?), typeof(DatePicker),
         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedDateChanged));

      private static readonly DependencyPropertyKey HasValidationErrorPropertyKey = DependencyProperty.RegisterReadOnly(
         "HasValidationError", typeof(bool), typeof(DatePicker), new PropertyMetadata(false));
      public static readonly DependencyProperty HasValidationErrorProperty = HasValidationErrorPropertyKey.DependencyProperty;

      private bool m_bUpdating;

      public DateTime? SelectedDate
      {
         get { return (DateTime?)GetValue(SelectedDateProperty); }
         set { SetValue(SelectedDateProperty, value); }
      }

      public bool HasValidationError
      {
         get { return (bool)GetValue(HasValidationErrorProperty); }
      }

      private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         DatePicker dp = (DatePicker)d;
         if (dp.m_bUpdating)
            return;
         dp.m_bUpdating = true;
         dp.Text = e.NewValue == null ? "" : ((DateTime)e.NewValue).ToString("g", CultureInfo.CurrentCulture);
         dp.m_bUpdating = false;
         dp.SetError(false);
      }

      protected override void OnTextChanged(TextChangedEventArgs e)
      {
         base.OnTextChanged(e);
         if (m_bUpdating)
            return;
         DateTime dt;
         bool bOk = true;
         m_bUpdating = true;
         if (Text.Trim().Length == 0)
            SelectedDate = null;
         else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
            SelectedDate = dt;
         else
            bOk = false;
         m_bUpdating = false;
         SetError(!bOk);
      }

      private void SetError(bool bError)
      {
         SetValue(HasValidationErrorPropertyKey, bError);
         BindingExpression be = GetBindingExpression(SelectedDateProperty);
         if (be == null)
            return;
         if (bError)
            Validation.MarkInvalid(be, new ValidationError(new ExceptionValidationRule(), be, "Data non valida", null));
         else
            Validation.ClearInvalid(be);
      }
   }
}
