/*
 * Lets the user pick image files from the folder of photos still to assign, pick one job, and save
 * those files as photos of that job. The constructor builds the layout and fills the photo list
 * from the folder. The job list stays empty until the caller sets Commesse. Assegna reads both
 * selections and adds each file with HandleData.AggiungiFoto. It then saves with
 * BLL.DoSaveFotoAsync, deletes the source files when the options ask for it, shows the outcome in
 * the message line and reloads the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls;

using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace WandCommonView
{
   /// <summary>
   /// Assegna alle commesse le foto ancora da assegnare (i file della cartella OpzioniFoto.CartellaFotoDaAssegnare):
   /// si scelgono le foto e la commessa, e le foto si salvano con quelle della sua pratica. Finestra senza bordi
   /// (il chiamante imposta AllowsTransparency).
   /// </summary>
   public class FotoManagerWindow : Window
   {
      private readonly HandleData m_HandleData;
      private readonly ListBox m_ListFoto;
      private readonly ListBox m_ListCommesse;
      private readonly TextBlock m_TbMsg;

      /// <summary>Le commesse a cui si possono assegnare le foto (quelle della lista).</summary>
      public Commesse Commesse
      {
         set
         {
            // Setting the property replaces the whole list, and null leaves it empty. Each item
            // keeps its Commessa in Tag for Assegna to read back. A null Veicolo makes the ?. give
            // null, which the concatenation renders as empty text.
            m_ListCommesse.Items.Clear();
            if (value != null)
               foreach (Commessa COMMESSA in value)
                  m_ListCommesse.Items.Add(new ListBoxItem { Content = COMMESSA.PraCod + "  " + COMMESSA.Veicolo?.Targa + "  " + COMMESSA.Veicolo?.Descrizione, Tag = COMMESSA });
         }
      }

      public FotoManagerWindow(HandleData handleData, double dScaling)
      {
         m_HandleData = handleData;
         Title = "Assegna foto alle commesse";

         DockPanel root = new DockPanel { Margin = new Thickness(10) };
         TextBlock title = JobWindowsUtil.Title("Assegna foto alle commesse");
         DockPanel.SetDock(title, Dock.Top);
         root.Children.Add(title);

         DockPanel bottom = new DockPanel();
         DockPanel.SetDock(bottom, Dock.Bottom);
         StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
         DockPanel.SetDock(buttons, Dock.Right);
         // The handler awaits Assegna, so the UI thread stays free while the save runs.
         JobWindowsUtil.AddButton(buttons, "Assegna", async (s, e) => await Assegna());
         // Chiudi is also the cancel button, so Esc closes with DialogResult true as well.
         // Assignments already saved stay saved.
         JobWindowsUtil.AddButton(buttons, "Chiudi", (s, e) => DialogResult = true).IsCancel = true;
         bottom.Children.Add(buttons);
         m_TbMsg = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4) };
         bottom.Children.Add(m_TbMsg);
         root.Children.Add(bottom);

         // The job list is docked right before the photo list is added. The photo list, as the
         // DockPanel's last child, then fills the space that is left.
         m_ListCommesse = new ListBox { Width = 300, Height = 420, Margin = new Thickness(8, 0, 0, 0) };
         DockPanel.SetDock(m_ListCommesse, Dock.Right);
         root.Children.Add(m_ListCommesse);
         m_ListFoto = JobWindowsUtil.FotoListBox();
         m_ListFoto.Width = 560;
         root.Children.Add(m_ListFoto);
         MostraFoto();

         JobWindowsUtil.SetBorderlessContent(this, root, dScaling);
      }

      /// <summary>Mostra i file immagine della cartella delle foto da assegnare.</summary>
      private void MostraFoto()
      {
         m_ListFoto.Items.Clear();
         string strCartella = m_HandleData.OpzioniFoto.CartellaFotoDaAssegnare;
         if (!Directory.Exists(strCartella))
         {
            m_TbMsg.Text = Resx.USRMSGTXT_NO_CARTELLA_FOTO;
            return;
         }
         // The patterns come from the first entry of the filter. Split('|')[1] gives
         // "*.jpg;*.jpeg;...", and splitting on ';' gives "*.jpg", "*.jpeg" and so on. A file
         // "A.JPG" becomes "*.jpg" after ToLowerInvariant and matches. A file without extension
         // becomes "*" and is left out.
         string[] estensioni = JobWindowsUtil.FiltroImmagini.Split('|')[1].Split(';');
         foreach (string strFile in Directory.GetFiles(strCartella).Where(f => estensioni.Contains("*" + Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f))
         {
            byte[] immagine = null;
            // A file that can't be read is still listed, with no preview, because Anteprima
            // returns null for null data. Tag holds the full path that Assegna uses.
            try { immagine = File.ReadAllBytes(strFile); } catch (IOException) { }
            m_ListFoto.Items.Add(JobWindowsUtil.FotoItem(immagine, Path.GetFileName(strFile), strFile));
         }
      }

      private async System.Threading.Tasks.Task Assegna()
      {
         Commessa COMMESSA = (m_ListCommesse.SelectedItem as ListBoxItem)?.Tag as Commessa;
         // The selection is read before any change, because MostraFoto at the end rebuilds the
         // list and clears it.
         string[] files = m_ListFoto.SelectedItems.Cast<ListBoxItem>().Select(i => (string)i.Tag).ToArray();
         if (COMMESSA == null || files.Length == 0)
         {
            m_TbMsg.Text = Resx.USRMSGTXT_SEL_FOTO_E_COMMESSA;
            return;
         }
         StringBuilder sbMsg = new StringBuilder();
         // Each file is added to the job here, inside the filter. Files that fail with IOException
         // are dropped and their message is kept. ToArray runs this once. For example, with three
         // files selected and one unreadable, two are added, two are later deleted and counted,
         // and one message line is shown.
         files = files.Where(strFile =>
         {
            try { m_HandleData.AggiungiFoto(COMMESSA.Fotografie, strFile); return true; }
            catch (IOException ex) { sbMsg.AppendLine(ex.Message); return false; }
         }).ToArray();
         // The window is disabled during the save so that neither button can start a second
         // Assegna or close it midway.
         IsEnabled = false;
         bool bOk = await BLL.Instance.DoSaveFotoAsync(COMMESSA, sbMsg, false);
         IsEnabled = true;
         // Source files are deleted only after a successful save and only when
         // EliminaFotoAssegnate is set. A file that can't be deleted adds a message and shows up
         // again in MostraFoto.
         if (bOk && m_HandleData.OpzioniFoto.EliminaFotoAssegnate)
            foreach (string strFile in files)
               try { File.Delete(strFile); } catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { sbMsg.AppendLine(ex.Message); }
         // Any message, error or not, replaces the success text. Otherwise the two placeholders
         // take the number of files added and the job's PraCod.
         m_TbMsg.Text = sbMsg.Length > 0 ? sbMsg.ToString() : Resx.USRMSGTXT_FOTO_ASSEGNATE.Replace(Resx.APPSTR_PLACEHOLDER_PARAM1, files.Length.ToString()).Replace(Resx.APPSTR_PLACEHOLDER_PARAM2, COMMESSA.PraCod);
         MostraFoto();
      }
   }
}
