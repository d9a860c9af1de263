using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls;
using DRAROTEC.Windows;
using Microsoft.Win32;

using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Windows
{
   /// <summary>
   /// Le fotografie di una commessa: si aggiungono file immagine e si tolgono foto. Le modifiche restano nella commessa
   /// (Commessa.Fotografie) finché il chiamante le salva (BLL.DoSaveFotoAsync) o le scarta (BLL.CleanUpFoto); con
   /// Annulla la finestra scarta solo quelle fatte da lei. Aperta dalla lista delle commesse blocca da sé la pratica.
   /// </summary>
   public class FotoGalleryWnd : BaseWindow
   {
      private readonly HandleData m_HandleData;
      private readonly Commessa m_Commessa;
      private readonly string m_strCartellaIniziale;
      private readonly ListBox m_ListFoto;
      private readonly List<Fotografia> m_Aggiunte = new List<Fotografia>();
      private readonly List<Fotografia> m_Tolte = new List<Fotografia>();

      /// <summary>La finestra chiede di essere riaperta (la apre di nuovo chi l'ha aperta).</summary>
      public bool LiveAgain { get; set; }

      /// <param name="strCartellaIniziale">cartella proposta per scegliere i file (vuota: quella delle foto da assegnare).</param>
      /// <param name="bDaLavorazioneWnd">aperta dalla finestra della commessa, che tiene già la pratica.</param>
      public FotoGalleryWnd(HandleData handleData, Commessa commessa, double dScaling, string strCartellaIniziale, bool bDaLavorazioneWnd)
      {
         m_HandleData = handleData;
         m_Commessa = commessa;
         m_strCartellaIniziale = strCartellaIniziale.IsNotEmpty() ? strCartellaIniziale : handleData.OpzioniFoto.CartellaFotoDaAssegnare;

         if (!bDaLavorazioneWnd)
         {
            NotificheIO eLock = BLL.Instance.TryLockPratica(commessa, 1, 0);
            if (eLock != NotificheIO.Nessuna)
            {
               ResultMessage.Append(eLock == NotificheIO.LockedByAnotherUser ? Resx.USRMSGTXT_STOP_DATI_LOCKED : Resx.USRMSGTXT_LOCK_FAILED);
               HasErrorsOnInit = true;
            }
         }
         // Le foto salvate si rileggono, a meno che ci siano modifiche ancora da salvare.
         if (!HasErrorsOnInit && !commessa.Fotografie.HasChanges() && !handleData.LoadFotografie(commessa, ResultMessage))
         {
            HasErrorsOnInit = true;
            if (!bDaLavorazioneWnd)
               BLL.Instance.UnlockPratica(commessa);
         }

         Title = "Fotografie";
         DockPanel root = new DockPanel { Margin = new Thickness(8) };
         TextBlock title = JobWindowsUtil.Title("Fotografie" + (commessa.PraCod.IsNotEmpty() ? " della pratica " + commessa.PraCod : "") +
                                                (commessa.Veicolo != null ? "  -  " + commessa.Veicolo.Targa + " " + commessa.Veicolo.Descrizione : ""));
         DockPanel.SetDock(title, Dock.Top);
         root.Children.Add(title);

         StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
         DockPanel.SetDock(buttons, Dock.Bottom);
         JobWindowsUtil.AddButton(buttons, "Aggiungi foto", (s, e) => Aggiungi());
         JobWindowsUtil.AddButton(buttons, "Togli foto", (s, e) => Togli());
         JobWindowsUtil.AddButton(buttons, "OK", (s, e) => DialogResult = true).IsDefault = true;
         JobWindowsUtil.AddButton(buttons, "Annulla", (s, e) => DialogResult = false).IsCancel = true;
         root.Children.Add(buttons);

         m_ListFoto = JobWindowsUtil.FotoListBox();
         root.Children.Add(m_ListFoto);
         Mostra();

         Closed += (s, e) => { if (DialogResult != true) Scarta(); };
         JobWindowsUtil.SetScaledContent(this, root, dScaling);
      }

      private void Mostra()
      {
         m_ListFoto.Items.Clear();
         foreach (Fotografia FOTO in m_Commessa.Fotografie.Where(f => !f.IsDeleted))
            m_ListFoto.Items.Add(JobWindowsUtil.FotoItem(FOTO.Immagine, FOTO.NomeFile, FOTO));
      }

      private void Aggiungi()
      {
         OpenFileDialog dlg = new OpenFileDialog { Filter = JobWindowsUtil.FiltroImmagini, Multiselect = true };
         if (Directory.Exists(m_strCartellaIniziale))
            dlg.InitialDirectory = m_strCartellaIniziale;
         if (dlg.ShowDialog(this) != true)
            return;
         foreach (string strFile in dlg.FileNames)
         {
            try
            {
               m_Aggiunte.Add(m_HandleData.AggiungiFoto(m_Commessa.Fotografie, strFile));
            }
            catch (IOException ex)
            {
               ResultMessage.AppendLine(ex.Message);
            }
         }
         Mostra();
      }

      private void Togli()
      {
         foreach (ListBoxItem ITEM in m_ListFoto.SelectedItems.Cast<ListBoxItem>().ToList())
         {
            Fotografia FOTO = (Fotografia)ITEM.Tag;
            FOTO.IsDeleted = true;
            m_Tolte.Add(FOTO);
         }
         Mostra();
      }

      /// <summary>Annulla le modifiche fatte da questa finestra.</summary>
      private void Scarta()
      {
         foreach (Fotografia FOTO in m_Tolte)
            FOTO.IsDeleted = false;
         foreach (Fotografia FOTO in m_Aggiunte)
         {
            m_Commessa.Fotografie.Remove(FOTO);
            try { File.Delete(FOTO.FileTemp); } catch (IOException) { }
         }
         m_Tolte.Clear();
         m_Aggiunte.Clear();
      }
   }
}
