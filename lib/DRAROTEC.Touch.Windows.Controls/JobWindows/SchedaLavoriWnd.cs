using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls;

namespace DRAROTEC.Touch.Windows
{
   /// <summary>
   /// La scheda lavori di una commessa: il veicolo e le voci (lavori). Se modificabile si aggiungono, modificano e
   /// tolgono voci; le modifiche si fanno su una copia e vanno nella commessa solo con OK (DialogResult true).
   /// Il salvataggio lo fa il chiamante (SaveVociSchedaLavori).
   /// </summary>
   public class SchedaLavoriWnd : Window
   {
      private readonly StringBuilder m_sbResMsg = new StringBuilder();
      private readonly VociSchedaLavori m_Voci = new VociSchedaLavori();
      private readonly DataGrid m_Grid;

      public Commessa Commessa { get; private set; }

      /// <param name="bEditable">false: sola visualizzazione (la commessa o il veicolo sono bloccati da un altro utente).</param>
      /// <param name="bMostraVeicolo">mostra targa e descrizione del veicolo.</param>
      /// <param name="bDaLavorazioneWnd">aperta dalla finestra della commessa, che salva con il suo OK.</param>
      /// <param name="bSoloVisualizza">forza la sola visualizzazione.</param>
      public SchedaLavoriWnd(HandleData handleData, Commessa commessa, bool bEditable, double dScaling, bool bMostraVeicolo, bool bDaLavorazioneWnd, bool bSoloVisualizza)
      {
         Commessa = commessa;
         bool bModificabile = bEditable && !bSoloVisualizza;
         VociSchedaLavori VOCI = commessa.SchedaLavori.VociSchedaLavori;
         // Si rileggono le voci salvate, a meno che ci siano modifiche ancora da salvare (finestra della commessa).
         if (!VOCI.HasVociDeleted() && !VOCI.HasVociNewOrModified())
            handleData.LoadVociSchedaLavori(commessa, m_sbResMsg);
         foreach (VoceSchedaLavori VOCE in VOCI)
            if (VOCE != null)
               m_Voci.Add(VOCE.Clone());
         m_Voci.VociEliminate.AddRange(VOCI.VociEliminate);

         Title = "Scheda lavori";
         DockPanel root = new DockPanel { Margin = new Thickness(8) };
         StackPanel top = new StackPanel();
         DockPanel.SetDock(top, Dock.Top);
         top.Children.Add(JobWindowsUtil.Title("Scheda lavori " + commessa.SchedaLavori.DocNumero + "/" + commessa.SchedaLavori.DocAnno +
                                                (commessa.PraCod.IsNotEmpty() ? "  -  pratica " + commessa.PraCod : "")));
         if (bMostraVeicolo && commessa.Veicolo != null)
            top.Children.Add(new TextBlock { Text = "Veicolo: " + commessa.Veicolo.Targa + "  " + commessa.Veicolo.Descrizione, FontSize = 14, Margin = new Thickness(4, 0, 4, 8) });
         root.Children.Add(top);

         StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
         DockPanel.SetDock(buttons, Dock.Bottom);
         if (bModificabile)
         {
            JobWindowsUtil.AddButton(buttons, "Aggiungi voce", (s, e) => Aggiungi());
            JobWindowsUtil.AddButton(buttons, "Elimina voce", (s, e) => Elimina());
         }
         JobWindowsUtil.AddButton(buttons, "OK", (s, e) => Conferma(bModificabile)).IsDefault = true;
         JobWindowsUtil.AddButton(buttons, "Annulla", (s, e) => DialogResult = false).IsCancel = true;
         root.Children.Add(buttons);

         m_Grid = new DataGrid { ItemsSource = m_Voci, AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false,
                                 IsReadOnly = !bModificabile, Width = 720, Height = 360, SelectionMode = DataGridSelectionMode.Single };
         m_Grid.Columns.Add(new DataGridTextColumn { Header = "Descrizione", Binding = new Binding("Descrizione"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
         m_Grid.Columns.Add(new DataGridTextColumn { Header = "Quantità", Binding = new Binding("Quantita"), Width = 90 });
         m_Grid.Columns.Add(new DataGridTextColumn { Header = "Prezzo", Binding = new Binding("Prezzo") { StringFormat = "N2" }, Width = 100 });
         m_Grid.Columns.Add(new DataGridTextColumn { Header = "Importo", Binding = new Binding("Importo") { Mode = BindingMode.OneWay, StringFormat = "N2" }, IsReadOnly = true, Width = 100 });
         root.Children.Add(m_Grid);

         JobWindowsUtil.SetScaledContent(this, root, dScaling);
      }

      public StringBuilder GetResMsg()
      {
         return m_sbResMsg;
      }

      private void Aggiungi()
      {
         VoceSchedaLavori VOCE = new VoceSchedaLavori { DocCod = Commessa.SchedaLavori.DocCod, IsNew = true };
         m_Voci.Add(VOCE);
         m_Grid.SelectedItem = VOCE;
         m_Grid.ScrollIntoView(VOCE);
         m_Grid.CurrentCell = new DataGridCellInfo(VOCE, m_Grid.Columns[0]);
         m_Grid.BeginEdit();
      }

      private void Elimina()
      {
         m_Grid.CancelEdit();
         if (m_Grid.SelectedItem is VoceSchedaLavori VOCE)
            m_Voci.Elimina(VOCE);
      }

      /// <summary>Porta nella commessa le voci della copia.</summary>
      private void Conferma(bool bModificabile)
      {
         if (bModificabile)
         {
            if (!m_Grid.CommitEdit(DataGridEditingUnit.Row, true))
               return;
            VociSchedaLavori VOCI = Commessa.SchedaLavori.VociSchedaLavori;
            VOCI.Clear();
            foreach (VoceSchedaLavori VOCE in m_Voci)
               VOCI.Add(VOCE);
            VOCI.VociEliminate.Clear();
            VOCI.VociEliminate.AddRange(m_Voci.VociEliminate);
         }
         DialogResult = true;
      }
   }
}
