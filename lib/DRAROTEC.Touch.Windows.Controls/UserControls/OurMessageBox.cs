/*
 * Shows messages as an overlay inside the window and blocks each question in a nested dispatcher
 * loop until one of its buttons is clicked. Every waiting Show pushes a PendingAnswer, so a Show
 * called while another is still waiting draws over it, and the outer question is drawn again once
 * the inner one returns. Render draws the text through SetMarkupText and adds buttons whose click
 * stores the result and ends that call's frame. Wait messages are drawn with no PendingAnswer and
 * no buttons and stay on screen until Hide or the next Render.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace DRAROTEC.Touch.Windows.Controls.UserControls
{
   /// <summary>
   /// The program's message box, drawn over the window's layout (it lies in the same Grid cell as the
   /// container given to SetMainLayoutContainer). Show waits for the answer; with (MessageBoxButton)(-1) it
   /// only shows the text (a wait message) and returns at once, until Hide.
   /// The text may hold the markup of ToHTMLColoredLabel/AppendHtmlLine: &lt;font color="X"&gt;..&lt;/font&gt; and &lt;br/&gt;.
   /// </summary>
   public class OurMessageBox : UserControl
   {
      /// <summary>
      /// Three alternatives: an opening font tag whose colour, quoted or not, is captured in
      /// "color"; a closing font tag; and br with or without the slash. For example, &lt;FONT
      /// color='red'&gt; captures red.
      /// </summary>
      private static readonly Regex s_rxMarkup = new Regex(@"<font\s+color\s*=\s*[""']?(?<color>[^""'>]*)[""']?\s*>|</font\s*>|<br\s*/?>",
                                                           RegexOptions.IgnoreCase | RegexOptions.Compiled);

      /// <summary>
      /// One for each Show still waiting: what to draw again, the frame to end and the answer
      /// chosen.
      /// </summary>
      private class PendingAnswer
      {
         public string Text;
         public MessageBoxButton Buttons;
         public DispatcherFrame Frame;
         /// <summary>
         /// Stays None until a button of this call sets it.
         /// </summary>
         public MessageBoxResult Result = MessageBoxResult.None;
      }

      /// <summary>
      /// The top entry is the question on screen.
      /// </summary>
      private readonly Stack<PendingAnswer> m_stkPending = new Stack<PendingAnswer>();
      private readonly TextBlock m_txtblkText;
      private readonly StackPanel m_stkpanButtons;
      /// <summary>
      /// When null, nothing is disabled while a question waits.
      /// </summary>
      private Grid m_MainLayoutContainer;

      public OurMessageBox()
      {
         this.Visibility = Visibility.Collapsed;
         this.HorizontalAlignment = HorizontalAlignment.Stretch;
         this.VerticalAlignment = VerticalAlignment.Stretch;
         // Black at alpha 0x60 of 0xFF over the stretched area dims the layout underneath.
         this.Background = new SolidColorBrush(Color.FromArgb(0x60, 0, 0, 0));

         m_txtblkText = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 16, Margin = new Thickness(0, 0, 0, 12) };
         m_stkpanButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
         StackPanel stkpan = new StackPanel();
         stkpan.Children.Add(new ScrollViewer { Content = m_txtblkText, MaxHeight = 500, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
         stkpan.Children.Add(m_stkpanButtons);
         this.Content = new Border
         {
            Child = stkpan,
            Background = Brushes.White,
            BorderBrush = Brushes.Gray,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(20),
            MinWidth = 300,
            MaxWidth = 700,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Effect = new DropShadowEffect { BlurRadius = 12, ShadowDepth = 3, Opacity = 0.5 }
         };
      }

      /// <summary>The layout the box covers: it is disabled while the box waits for an answer.</summary>
      public void SetMainLayoutContainer(Grid mainLayoutContainer)
      {
         m_MainLayoutContainer = mainLayoutContainer;
      }

      public MessageBoxResult Show(string strText, MessageBoxButton buttons)
      {
         // (MessageBoxButton)(-1) matches no case of Render's switch, so no button is added and
         // the null PendingAnswer is never used; nothing is pushed and the layout is not disabled.
         if ((int)buttons == -1)
         {
            // Only the text (wait message): no answer to wait for.
            Render(strText, buttons, null);
            return MessageBoxResult.None;
         }

         // Each call gets its own frame, so ending an inner question's frame does not end an outer
         // one.
         PendingAnswer pending = new PendingAnswer { Text = strText, Buttons = buttons, Frame = new DispatcherFrame() };
         m_stkPending.Push(pending);
         Render(strText, buttons, pending);
         if (m_MainLayoutContainer != null)
            m_MainLayoutContainer.IsEnabled = false;

         // Runs a nested message loop: the UI keeps working while this call stays here until a
         // button sets Frame.Continue to false.
         Dispatcher.PushFrame(pending.Frame);

         // Nested frames return innermost first, so the top entry is this call's own.
         m_stkPending.Pop();
         if (m_stkPending.Count > 0)
         {
            // The inner question replaced the outer one's text and buttons, so the outer one is
            // drawn again with its own PendingAnswer.
            PendingAnswer outer = m_stkPending.Peek();
            Render(outer.Text, outer.Buttons, outer);
         }
         else
            Hide();
         // Read from this call's entry after the pop, so an inner answer cannot take its place.
         return pending.Result;
      }

      public void Hide()
      {
         this.Visibility = Visibility.Collapsed;
         m_txtblkText.Inlines.Clear();
         m_stkpanButtons.Children.Clear();
         // The layout is enabled again only when no Show is waiting; hiding a wait message while a
         // question waits leaves the layout disabled.
         if (m_MainLayoutContainer != null && m_stkPending.Count == 0)
            m_MainLayoutContainer.IsEnabled = true;
      }

      private void Render(string strText, MessageBoxButton buttons, PendingAnswer pending)
      {
         // Null text is drawn as empty.
         SetMarkupText(strText ?? string.Empty);
         // Earlier buttons are removed, because Render also redraws an outer question.
         m_stkpanButtons.Children.Clear();
         switch (buttons)
         {
            case MessageBoxButton.OK:
               AddButton("OK", MessageBoxResult.OK, pending);
               break;
            case MessageBoxButton.OKCancel:
               AddButton("OK", MessageBoxResult.OK, pending);
               AddButton("Annulla", MessageBoxResult.Cancel, pending);
               break;
            case MessageBoxButton.YesNo:
               AddButton("Sì", MessageBoxResult.Yes, pending);
               AddButton("No", MessageBoxResult.No, pending);
               break;
            case MessageBoxButton.YesNoCancel:
               AddButton("Sì", MessageBoxResult.Yes, pending);
               AddButton("No", MessageBoxResult.No, pending);
               AddButton("Annulla", MessageBoxResult.Cancel, pending);
               break;
         }
         // With no buttons the row is collapsed, so a wait message shows only its text.
         m_stkpanButtons.Visibility = m_stkpanButtons.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
         this.Visibility = Visibility.Visible;
         // The first button (OK or Sì) takes the focus, so the keyboard can answer with it.
         if (m_stkpanButtons.Children.Count > 0)
            ((Button)m_stkpanButtons.Children[0]).Focus();
      }

      // No IsDefault/IsCancel: in a modal window a cancel button would also close the window.
      private void AddButton(string strCaption, MessageBoxResult result, PendingAnswer pending)
      {
         Button btn = new Button
         {
            Content = strCaption,
            MinWidth = 90,
            Margin = new Thickness(6, 0, 0, 0),
            Padding = new Thickness(10, 4, 10, 4)
         };
         btn.Click += (s, e) =>
         {
            // Marked handled, so the click does not bubble on to the handlers of the host window.
            e.Handled = true;
            // The lambda captures the PendingAnswer passed to Render, so the result goes to the
            // call that drew this button.
            pending.Result = result;
            pending.Frame.Continue = false;
         };
         m_stkpanButtons.Children.Add(btn);
      }

      // <font color="X">..</font> become coloured Runs, <br/> LineBreaks; the rest is plain text.
      private void SetMarkupText(string strText)
      {
         m_txtblkText.Inlines.Clear();
         // Colours nest: an inner font tag overrides the outer one, and its closing tag brings the
         // outer colour back.
         Stack<Brush> stkColors = new Stack<Brush>();
         int iPos = 0;
         foreach (Match m in s_rxMarkup.Matches(strText))
         {
            // The plain text between the end of the previous tag and this one. For "a<br/>b": Run
            // "a", then a LineBreak, iPos becomes 6, and the tail "b" is added after the loop.
            AddRun(strText.Substring(iPos, m.Index - iPos), stkColors);
            iPos = m.Index + m.Length;
            // Lower-cased, because the regex ignores case and StartsWith does not.
            string strTag = m.Value.ToLowerInvariant();
            if (strTag.StartsWith("<br"))
               m_txtblkText.Inlines.Add(new LineBreak());
            else if (strTag.StartsWith("</font"))
            {
               // A closing tag with no open colour is dropped.
               if (stkColors.Count > 0)
                  stkColors.Pop();
            }
            else
               stkColors.Push(ToBrush(m.Groups["color"].Value));
         }
         // The text after the last tag, or the whole text when there is no tag.
         AddRun(strText.Substring(iPos), stkColors);
      }

      private void AddRun(string strPart, Stack<Brush> stkColors)
      {
         // Adjacent tags leave empty pieces, which add no Run.
         if (strPart.Length == 0)
            return;
         Run run = new Run(strPart);
         // An unknown colour pushes null, so its text takes the box's colour rather than the
         // enclosing font colour.
         if (stkColors.Count > 0 && stkColors.Peek() != null)
            run.Foreground = stkColors.Peek();
         m_txtblkText.Inlines.Add(run);
      }

      private static Brush ToBrush(string strColor)
      {
         try
         {
            // BrushConverter accepts colour names and #-hex forms; surrounding spaces are trimmed
            // first.
            return (Brush)new BrushConverter().ConvertFromString(strColor.Trim());
         }
         catch (Exception)
         {
            return null;   // unknown colour name: the text keeps the box's colour
         }
      }
   }
}
