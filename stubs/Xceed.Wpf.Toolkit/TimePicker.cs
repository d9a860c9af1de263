// Stand-in for the TimePicker of the Extended WPF Toolkit (Xceed.Wpf.Toolkit), which no registry here serves:
// a small working replacement built on WPF's own TextBox, with only the members that TouchFlowManager uses
// (xctk:TimePicker in LavorazioneWnd.xaml and UpDownBase<DateTime?>.ValueProperty in its code).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]

namespace Xceed.Wpf.Toolkit.Primitives
{
   /// <summary>A value edited as text, with the Up/Down keys stepping it.</summary>
   public abstract class UpDownBase<T> : ContentControl
   {
      public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(UpDownBase<T>),
         new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

      /// <summary>
      /// Xceed's UpDownBase also shows spinner buttons; this stub has only the TextBox, so stepping
      /// works from the Up and Down keys alone.
      /// </summary>
      protected readonly TextBox m_TextBox = new TextBox();
      private bool m_bSyncing;

      protected UpDownBase()
      {
         Focusable = false;
         Content = m_TextBox;
         m_TextBox.LostFocus += (s, e) => SyncValueFromText();
         m_TextBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
      }

      public T Value
      {
         get { return (T)GetValue(ValueProperty); }
         set { SetValue(ValueProperty, value); }
      }

      protected abstract string ConvertValueToText(T value);
      protected abstract bool TryConvertTextToValue(string strText, out T value);
      protected abstract T Step(T value, int iSteps);

      private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         UpDownBase<T> ctl = (UpDownBase<T>)d;
         if (!ctl.m_bSyncing)
            ctl.m_TextBox.Text = ctl.ConvertValueToText((T)e.NewValue);
      }

      private void SyncValueFromText()
      {
         T value;
         m_bSyncing = true;
         if (TryConvertTextToValue(m_TextBox.Text, out value))
            Value = value;
         m_bSyncing = false;
         m_TextBox.Text = ConvertValueToText(Value);
      }

      private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Up || e.Key == Key.Down)
         {
            SyncValueFromText();
            Value = Step(Value, e.Key == Key.Up ? 1 : -1);
            e.Handled = true;
         }
         else if (e.Key == Key.Return)
            SyncValueFromText();
      }
   }
}

namespace Xceed.Wpf.Toolkit
{
   /// <summary>Edits the time part (HH:mm) of a DateTime?; the date part of Value is kept.</summary>
   public class TimePicker : Primitives.UpDownBase<DateTime?>
   {
      /// <summary>
      /// The format is fixed here, whereas Xceed's TimePicker takes it from its Format and
      /// FormatString properties.
      /// </summary>
      private const string TimeFormat = "HH:mm";

      protected override string ConvertValueToText(DateTime? value)
      {
         return value.HasValue ? value.Value.ToString(TimeFormat, CultureInfo.CurrentCulture) : string.Empty;
      }

      protected override bool TryConvertTextToValue(string strText, out DateTime? value)
      {
         value = null;
         if (strText.Trim().Length == 0)
            return true;
         TimeSpan ts;
         if (!TimeSpan.TryParse(strText.Trim(), CultureInfo.CurrentCulture, out ts) || ts < TimeSpan.Zero || ts.TotalDays >= 1)
            return false;
         value = (Value ?? DateTime.Today).Date + new TimeSpan(ts.Hours, ts.Minutes, 0);
         return true;
      }

      protected override DateTime? Step(DateTime? value, int iSteps)
      {
         DateTime dt = value ?? DateTime.Today;
         // This stub always steps one minute and wraps within the same date. For example, 23:59
         // stepped up gives (1439 + 1 + 1440) % 1440 = 0, which is 00:00 of that day. Xceed's
         // picker steps the part under the caret.
         return dt.Date + TimeSpan.FromMinutes(((int)dt.TimeOfDay.TotalMinutes + iSteps + 1440) % 1440);
      }
   }
}
