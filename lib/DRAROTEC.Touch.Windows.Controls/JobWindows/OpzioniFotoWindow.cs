/*
 * Edits the photo options. The constructor copies the current HandleData.OpzioniFoto into two
 * folder fields and a check box. Conferma builds a new OpzioniFoto from the controls and passes it
 * to HandleData.SaveOpzioniFoto. The window closes with true only when that save succeeds;
 * otherwise the reason is shown in red and the window stays open. Annulla closes with false.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls;
using Microsoft.Win32;

namespace WandCommonView
{
   /// <summary>
   /// Le opzioni delle fotografie: cartella delle foto da assegnare, cartella temporanea e se togliere i file assegnati.
   /// Finestra senza bordi (il chiamante imposta AllowsTransparency). Con OK le salva; il chiamante le rilegge
   /// (HandleData.LoadOpzioniFoto).
   /// </summary>
   public class OpzioniFotoWindow : Window
   {
      private readonly HandleData m_HandleData;
      private readonly TextBox m_TbDaAssegnare;
      private readonly TextBox m_TbTemp;
      private readonly CheckBox m_ChkElimina;
      private readonly TextBlock m_TbErrore;

      public OpzioniFotoWindow(HandleData handleData, double dScaling)
      {
         m_HandleData = handleData;
         // This object is only read to fill the controls. Edits never touch it, so Annulla leaves
         // the options as they were.
         OpzioniFoto OPZ = handleData.OpzioniFoto;
         Title = "Opzioni foto";

         StackPanel root = new StackPanel { Margin = new Thickness(12), Width = 560 };
         root.Children.Add(JobWindowsUtil.Title("Opzioni foto"));
         // The returned text boxes are kept in fields because Conferma reads them.
         m_TbDaAssegnare = AddCartella(root, "Cartella delle foto da assegnare alle commesse", OPZ.CartellaFotoDaAssegnare);
         m_TbTemp = AddCartella(root, "Cartella temporanea (vuota: quella di sistema)", OPZ.CartellaTemp);
         m_ChkElimina = new CheckBox { Content = "Togli dalla cartella le foto assegnate", IsChecked = OPZ.EliminaFotoAssegnate, Margin = new Thickness(4, 8, 4, 4) };
         root.Children.Add(m_ChkElimina);
         m_TbErrore = new TextBlock { Foreground = System.Windows.Media.Brushes.Red, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
         root.Children.Add(m_TbErrore);
         StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
         JobWindowsUtil.AddButton(buttons, "OK", (s, e) => Conferma()).IsDefault = true;
         JobWindowsUtil.AddButton(buttons, "Annulla", (s, e) => DialogResult = false).IsCancel = true;
         root.Children.Add(buttons);

         JobWindowsUtil.SetBorderlessContent(this, root, dScaling);
      }

      /// <summary>
      /// Adds a label and a row holding a text box and a browse button. A folder chosen in the
      /// dialog overwrites the text box.
      /// </summary>
      private TextBox AddCartella(Panel root, string strLabel, string strValue)
      {
         root.Children.Add(new TextBlock { Text = strLabel, Margin = new Thickness(4, 8, 4, 2) });
         DockPanel row = new DockPanel();
         TextBox tb = new TextBox { Text = strValue, Margin = new Thickness(4), VerticalContentAlignment = VerticalAlignment.Center };
         Button btn = new Button { Content = "...", Width = 36, Margin = new Thickness(4) };
         btn.Click += (s, e) =>
         {
            OpenFolderDialog dlg = new OpenFolderDialog();
            // The dialog starts in the typed folder only if that folder exists. Otherwise the
            // dialog uses its own default.
            if (System.IO.Directory.Exists(tb.Text))
               dlg.InitialDirectory = tb.Text;
            if (dlg.ShowDialog(this) == true)
               tb.Text = dlg.FolderName;
         };
         // The button is docked right and added before the text box, so the text box, as the last
         // child, stretches over the rest of the row.
         DockPanel.SetDock(btn, Dock.Right);
         row.Children.Add(btn);
         row.Children.Add(tb);
         root.Children.Add(row);
         return tb;
      }

      private void Conferma()
      {
         // Paths are trimmed before saving. An empty temporary folder is kept as empty, which the
         // label describes as the system one. An indeterminate check box counts as false.
         OpzioniFoto OPZ = new OpzioniFoto { CartellaFotoDaAssegnare = m_TbDaAssegnare.Text.Trim(), CartellaTemp = m_TbTemp.Text.Trim(), EliminaFotoAssegnate = m_ChkElimina.IsChecked == true };
         StringBuilder sbMsg = new StringBuilder();
         // On failure, SaveOpzioniFoto leaves its reason in sbMsg, which replaces any earlier
         // error text.
         if (!m_HandleData.SaveOpzioniFoto(OPZ, sbMsg))
         {
            m_TbErrore.Text = sbMsg.ToString();
            return;
         }
         DialogResult = true;
      }
   }
}
