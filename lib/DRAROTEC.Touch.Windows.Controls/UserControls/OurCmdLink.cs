using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DRAROTEC.Touch.Windows.Controls.UserControls
{
   /// <summary>
   /// A command link of the menus: shows its Caption as a hyperlink; the click raises the bubbling
   /// CmdLnkClickEvent with the link itself as source, and the handler dispatches on its Id.
   /// </summary>
   public class OurCmdLink : TextBlock
   {
      public static readonly RoutedEvent CmdLnkClickEvent;

      public static readonly DependencyProperty CaptionProperty;

      private readonly Run m_runCaption;

      static OurCmdLink()
      {
         CmdLnkClickEvent = EventManager.RegisterRoutedEvent("CmdLnkClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OurCmdLink));
         CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(OurCmdLink),
                                                       new PropertyMetadata(string.Empty, OnCaptionChanged));
      }

      public OurCmdLink()
      {
         this.Margin = new Thickness(10, 6, 10, 6);
         this.FontSize = 16;
         m_runCaption = new Run();
         Hyperlink hlink = new Hyperlink(m_runCaption);
         hlink.Click += (s, e) => RaiseEvent(new RoutedEventArgs(CmdLnkClickEvent, this));
         this.Inlines.Add(hlink);
      }

      /// <summary>The command the link stands for.</summary>
      public string Id { get; set; }

      public string Caption
      {
         get { return (string)GetValue(CaptionProperty); }
         set { SetValue(CaptionProperty, value); }
      }

      private static void OnCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         ((OurCmdLink)d).m_runCaption.Text = e.NewValue as string ?? string.Empty;
      }
   }
}
