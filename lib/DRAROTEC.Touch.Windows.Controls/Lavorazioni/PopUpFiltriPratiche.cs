/*
 * Builds the job list's filter popup in code: a toggle button opens a popup whose fields are
 * filled from the shared FiltriLavorazioni object each time it opens. Clicking either button edits
 * that object in place, closes the popup and calls the owner back, so the owner reads the new
 * filters through the same HandleData. The popup's Closed event unchecks the toggle, which keeps
 * the button and the popup in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.Windows.Controls.UserControls
{
   /// <summary>
   /// The filter panel of the job list: a button that opens a popup with the filters of
   /// HandleData.FiltriLavorazioni (entry dates, plate, state). "Applica" stores them and calls the page back with
   /// true; "Azzera" clears them and calls back with false (the list is then loaded without filters).
   /// </summary>
   public class PopUpFiltriPratiche : UserControl
   {
      public delegate bool ApplicaFiltriCallback(bool bApplicaFiltri);

      /// <summary>
      /// Source of the FiltriLavorazioni object that MostraFiltri reads and Applica changes in
      /// place; the panel keeps no copy of its own.
      /// </summary>
      private readonly HandleData m_HandleData;
      private readonly ApplicaFiltriCallback m_Callback;
      /// <summary>
      /// Checking the toggle opens the popup, and closing the popup unchecks it, so the next click
      /// checks it and opens the popup again.
      /// </summary>
      private readonly ToggleButton m_BtnFiltri = new ToggleButton { Content = "Filtri" };
      /// <summary>
      /// StaysOpen false lets a click outside the popup close it; the popup's Closed handler then
      /// unchecks the toggle.
      /// </summary>
      private readonly Popup m_Popup = new Popup { StaysOpen = false };
      private readonly CheckBox m_ChkDataEntrata = new CheckBox { Content = "Data entrata dal" };
      /// <summary>
      /// DatePickerExt commits a typed date when it loses focus, so Applica also reads dates that
      /// were typed rather than picked.
      /// </summary>
      private readonly DatePickerExt m_DtDal = new DatePickerExt();
      private readonly DatePickerExt m_DtAl = new DatePickerExt();
      private readonly TextBox m_TboxTarga = new TextBox { MinWidth = 120 };
      // An explicit style, so that the implicit ComboBox style of the page that hosts the panel does not apply.
      private readonly ComboBox m_CbStato = new ComboBox { Style = new Style(typeof(ComboBox)), MinWidth = 120 };

      public PopUpFiltriPratiche(HandleData handleData, ApplicaFiltriCallback callback)
      {
         m_HandleData = handleData;
         m_Callback = callback;

         // The empty first item stands for no state filter: an empty StatoPratica selects it,
         // because the strings compare equal.
         m_CbStato.Items.Add(string.Empty);
         m_CbStato.Items.Add(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_LAV_IN_CORSO);
         m_CbStato.Items.Add(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_LAV_TERMINATE);

         Button btnApplica = new Button { Content = "Applica" };
         Button btnAzzera = new Button { Content = "Azzera" };
         // Both buttons share Applica; the flag chooses between storing the fields and resetting
         // the filters.
         btnApplica.Click += (s, e) => Applica(true);
         btnAzzera.Click += (s, e) => Applica(false);

         StackPanel pnlDate = new StackPanel { Orientation = Orientation.Horizontal };
         pnlDate.Children.Add(m_ChkDataEntrata);
         pnlDate.Children.Add(m_DtDal);
         pnlDate.Children.Add(new TextBlock { Text = "al" });
         pnlDate.Children.Add(m_DtAl);
         StackPanel pnlBtn = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
         pnlBtn.Children.Add(btnAzzera);
         pnlBtn.Children.Add(btnApplica);
         StackPanel pnl = new StackPanel { Margin = new Thickness(8) };
         pnl.Children.Add(pnlDate);
         pnl.Children.Add(new TextBlock { Text = "Targa" });
         pnl.Children.Add(m_TboxTarga);
         pnl.Children.Add(new TextBlock { Text = "Stato" });
         pnl.Children.Add(m_CbStato);
         pnl.Children.Add(pnlBtn);
         m_Popup.Child = new Border { Child = pnl, Background = SystemColors.WindowBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) };
         m_Popup.PlacementTarget = m_BtnFiltri;
         m_Popup.Closed += (s, e) => m_BtnFiltri.IsChecked = false;
         // The fields are refilled before each opening, so edits left in a popup that was closed
         // without a button are discarded.
         m_BtnFiltri.Checked += (s, e) => { MostraFiltri(); m_Popup.IsOpen = true; };

         Grid grid = new Grid();
         grid.Children.Add(m_BtnFiltri);
         // The popup sits in the grid next to the toggle, which is its placement target.
         grid.Children.Add(m_Popup);
         Content = grid;
      }

      /// <summary>Shows the filters in use.</summary>
      private void MostraFiltri()
      {
         FiltriLavorazioni filtri = m_HandleData.FiltriLavorazioni;
         m_ChkDataEntrata.IsChecked = filtri.IsEnabledDataEntrataFilter;
         m_DtDal.SelectedDate = filtri.DataEntrataDal;
         m_DtAl.SelectedDate = filtri.DataEntrataAl;
         m_TboxTarga.Text = filtri.Targa;
         m_CbStato.SelectedItem = filtri.StatoPratica;
      }

      private void Applica(bool bApplicaFiltri)
      {
         FiltriLavorazioni filtri = m_HandleData.FiltriLavorazioni;
         if (bApplicaFiltri)
         {
            // IsChecked is a bool?; comparing it with true treats a null state as off.
            filtri.IsEnabledDataEntrataFilter = m_ChkDataEntrata.IsChecked == true;
            filtri.DataEntrataDal = m_DtDal.SelectedDate;
            filtri.DataEntrataAl = m_DtAl.SelectedDate;
            // Trimmed, so a plate of spaces alone is stored as an empty string.
            filtri.Targa = m_TboxTarga.Text.Trim();
            // The empty first item and no selection at all both store an empty StatoPratica.
            filtri.StatoPratica = m_CbStato.SelectedItem as string ?? string.Empty;
         }
         else
            filtri.Reset();
         // The popup is closed before the owner is called back, so any reload the callback starts
         // runs with the panel already shut.
         m_Popup.IsOpen = false;
         // The callback may be null; the filters are stored either way.
         m_Callback?.Invoke(bApplicaFiltri);
      }
   }
}
