/*
 * Static helpers that build, in code, the shared parts of the job windows: buttons, titles, photo
 * previews, the wrapping photo list and the image file filter. Each window builds its layout from
 * these parts. As the last step it hands the root element to SetScaledContent or
 * SetBorderlessContent, which set Content, zoom, size and placement.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRAROTEC.Touch.Windows.Controls
{
   /// <summary>Pezzi comuni delle finestre della commessa (scheda lavori, foto, ordine ricambi, opzioni foto).</summary>
   internal static class JobWindowsUtil
   {
      /// <summary>Mette il contenuto nella finestra, scalato del fattore di zoom del programma.</summary>
      public static void SetScaledContent(Window wnd, FrameworkElement content, double dScaling)
      {
         // A scaling of zero or less leaves the content unscaled. LayoutTransform is used so that
         // SizeToContent measures the scaled size: at 1.25 the 760-wide photo list takes 950.
         if (dScaling > 0)
            content.LayoutTransform = new ScaleTransform(dScaling, dScaling);
         wnd.SizeToContent = SizeToContent.WidthAndHeight;
         // The window is centred on the Owner the caller sets, cannot be resized and keeps no
         // taskbar entry.
         wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
         wnd.ResizeMode = ResizeMode.NoResize;
         wnd.ShowInTaskbar = false;
         wnd.Content = content;
      }

      /// <summary>Finestra senza bordi (il chiamante imposta AllowsTransparency): il contenuto ha un suo bordo e sfondo.</summary>
      public static void SetBorderlessContent(Window wnd, FrameworkElement content, double dScaling)
      {
         wnd.WindowStyle = WindowStyle.None;
         // With WindowStyle.None the window has no frame of its own, so this Border supplies the
         // white background, the outline and the rounded corners.
         Border border = new Border { Background = Brushes.White, BorderBrush = Brushes.DimGray, BorderThickness = new Thickness(2), CornerRadius = new CornerRadius(6), Child = content };
         // With no title bar, a left-button press on the border that no child control handles
         // moves the window. DragMove needs the button to be down, hence the check.
         border.MouseLeftButtonDown += (s, e) => { if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed) wnd.DragMove(); };
         SetScaledContent(wnd, border, dScaling);
      }

      public static Button AddButton(Panel panel, string strText, RoutedEventHandler click)
      {
         Button btn = new Button { Content = strText, MinWidth = 90, Margin = new Thickness(4), Padding = new Thickness(8, 4, 8, 4) };
         // The button is returned so that callers can set IsDefault or IsCancel on it.
         btn.Click += click;
         panel.Children.Add(btn);
         return btn;
      }

      public static TextBlock Title(string strText)
      {
         return new TextBlock { Text = strText, FontSize = 18, FontWeight = FontWeights.Bold, Margin = new Thickness(4, 4, 4, 8) };
      }

      /// <summary>Anteprima di un'immagine, ridotta alla larghezza data; null se i dati non sono un'immagine.</summary>
      public static ImageSource Anteprima(byte[] immagine, int iLarghezza)
      {
         // Null or empty data gives no preview without calling the image manager.
         if (immagine == null || immagine.Length == 0)
            return null;
         // Data that ImageManager rejects as an image gives null, so the list shows an empty
         // image. Other exceptions are not caught here.
         try
         {
            return DRAROTEC.Media.Imaging.ImageManager.GetThumbnail(immagine, iLarghezza);
         }
         catch (DRAROTEC.Media.Imaging.ImageManagerException)
         {
            return null;
         }
      }

      /// <summary>Una voce di lista con l'anteprima e il nome della foto.</summary>
      public static ListBoxItem FotoItem(byte[] immagine, string strNome, object tag)
      {
         StackPanel pnl = new StackPanel { Width = 170, Margin = new Thickness(4) };
         // The preview is 160 wide inside a 170-wide panel and 120 high. Uniform keeps the aspect
         // ratio.
         pnl.Children.Add(new Image { Source = Anteprima(immagine, 160), Height = 120, Stretch = Stretch.Uniform });
         pnl.Children.Add(new TextBlock { Text = strNome, TextTrimming = TextTrimming.CharacterEllipsis, HorizontalAlignment = HorizontalAlignment.Center });
         // Tag carries the caller's object back: a Fotografia in FotoGalleryWnd and a file path in
         // FotoManagerWindow.
         return new ListBoxItem { Content = pnl, Tag = tag };
      }

      public static ListBox FotoListBox()
      {
         // Extended selection allows several photos to be picked. With the horizontal scroll bar
         // disabled, the WrapPanel wraps the items into rows at the list width instead of one long
         // row.
         ListBox lb = new ListBox { Width = 760, Height = 420, SelectionMode = SelectionMode.Extended };
         ScrollViewer.SetHorizontalScrollBarVisibility(lb, System.Windows.Controls.ScrollBarVisibility.Disabled);
         lb.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
         return lb;
      }

      /// <summary>
      /// FotoManagerWindow takes its accepted extensions from the second '|'-separated field, so
      /// the image patterns must stay in the first entry.
      /// </summary>
      public const string FiltroImmagini = "Immagini|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff|Tutti i file|*.*";
   }
}
