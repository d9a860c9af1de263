/*
 * Shows a job's spare-parts order and lets its receipt state be changed. The constructor only
 * stores its arguments. PreLoadData loads the order into m_Ordine and builds the whole layout,
 * including m_CbStato, which Conferma reads. PreLoadData must therefore run, and return true,
 * before the window is shown. Conferma writes a changed state with
 * HandleData.SaveStatoOrdineRicambi and closes with true only when nothing fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls;
using DRAROTEC.Windows;

using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace WandCommonView
{
   /// <summary>
   /// L'ordine ricambi della pratica di una commessa: le righe e lo stato di ricevimento, che si può cambiare.
   /// PreLoadData legge l'ordine prima di ShowDialog; il chiamante rilegge poi lo stato (HandleDb.SetStatoOrdineRicambi).
   /// </summary>
   public class OrdineRicambiWindow : BaseWindow
   {
      private readonly HandleData m_HandleData;
      private readonly Commessa m_Commessa;
      private readonly double m_dScaling;
      private readonly bool m_bModificabile;
      /// <summary>
      /// Created empty and filled in place by LoadOrdineRicambi, so the grid and the title read the
      /// same instance.
      /// </summary>
      private readonly OrdineRicambi m_Ordine = new OrdineRicambi();
      /// <summary>
      /// Not readonly, because it is created in PreLoadData and not in the constructor.
      /// </summary>
      private ComboBox m_CbStato;

      /// <param name="bModificabile">lo stato di ricevimento si può cambiare.</param>
      public OrdineRicambiWindow(HandleData handleData, Commessa commessa, double dScaling, bool bModificabile = true)
      {
         // Nothing is loaded or built here, so the window has no content until PreLoadData
         // succeeds.
         m_HandleData = handleData;
         m_Commessa = commessa;
         m_dScaling = dScaling;
         m_bModificabile = bModificabile;
         Title = "Ordine ricambi";
      }

      /// <summary>Legge l'ordine della pratica e prepara la finestra; false, con il messaggio in ResultMessage, se non c'è.</summary>
      public bool PreLoadData()
      {
         // An empty PraCod skips the load. On failure, a message left by the load is kept, and the
         // generic one is added only when there is none. For example, an empty PraCod leaves
         // ResultMessage empty, so USRMSGTXT_NO_ORDINE_RICAMBI is used.
         if (m_Commessa.PraCod.IsEmpty() || !m_HandleData.LoadOrdineRicambi(m_Commessa.PraCod, m_Ordine, ResultMessage))
         {
            if (ResultMessage.Length == 0)
               ResultMessage.Append(Resx.USRMSGTXT_NO_ORDINE_RICAMBI);
            return false;
         }

         DockPanel root = new DockPanel { Margin = new Thickness(8) };
         StackPanel top = new StackPanel();
         DockPanel.SetDock(top, Dock.Top);
         top.Children.Add(JobWindowsUtil.Title("Ordine ricambi " + m_Ordine.NumOrdine + "  -  pratica " + m_Ordine.PraCod));
         top.Children.Add(new TextBlock { Text = "Data: " + m_Ordine.DataOrdine + "    Fornitore: " + m_Ordine.Fornitore, Margin = new Thickness(4, 0, 4, 8) });
         root.Children.Add(top);

         DockPanel bottom = new DockPanel();
         DockPanel.SetDock(bottom, Dock.Bottom);
         StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
         DockPanel.SetDock(buttons, Dock.Right);
         // In read-only mode there is no OK button, and the only button reads Chiudi. It closes
         // with false, like Annulla.
         if (m_bModificabile)
            JobWindowsUtil.AddButton(buttons, "OK", (s, e) => Conferma()).IsDefault = true;
         JobWindowsUtil.AddButton(buttons, m_bModificabile ? "Annulla" : "Chiudi", (s, e) => DialogResult = false).IsCancel = true;
         bottom.Children.Add(buttons);
         StackPanel stato = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
         stato.Children.Add(new TextBlock { Text = "Stato ricevimento: ", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4) });
         // The combo lists every value of the enum. The stored int is cast to the enum to
         // preselect the current state. It is disabled when the state can't be changed.
         m_CbStato = new ComboBox { ItemsSource = Enum.GetValues(typeof(StatiRicevimentoOrdineRicambi)), MinWidth = 180, IsEnabled = m_bModificabile,
                                    SelectedItem = (StatiRicevimentoOrdineRicambi)m_Ordine.StatoRicevimento };
         stato.Children.Add(m_CbStato);
         bottom.Children.Add(stato);
         root.Children.Add(bottom);

         // The lines are shown read-only. Descrizione takes whatever width the two fixed columns
         // leave.
         DataGrid grid = new DataGrid { ItemsSource = m_Ordine.Righe, AutoGenerateColumns = false, IsReadOnly = true, Width = 640, Height = 300 };
         grid.Columns.Add(new DataGridTextColumn { Header = "Articolo", Binding = new Binding("CodArticolo"), Width = 140 });
         grid.Columns.Add(new DataGridTextColumn { Header = "Descrizione", Binding = new Binding("Descrizione"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
         grid.Columns.Add(new DataGridTextColumn { Header = "Quantità", Binding = new Binding("Quantita"), Width = 90 });
         root.Children.Add(grid);

         JobWindowsUtil.SetScaledContent(this, root, m_dScaling);
         return true;
      }

      private void Conferma()
      {
         // A save happens only when a state is selected and it differs from the loaded one. For
         // example, loaded 1 and picked 1 closes with true without saving. The new value goes into
         // m_Ordine before the save. If the save fails, the window stays open and the reason is in
         // ResultMessage.
         if (m_CbStato.SelectedItem is StatiRicevimentoOrdineRicambi eStato && (int)eStato != m_Ordine.StatoRicevimento)
         {
            m_Ordine.StatoRicevimento = (int)eStato;
            if (!m_HandleData.SaveStatoOrdineRicambi(m_Ordine, ResultMessage))
               return;
         }
         DialogResult = true;
      }
   }
}
