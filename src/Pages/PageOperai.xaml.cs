using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Touch.Data;
using DRAROTEC.Windows;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageOperai.xaml
    /// </summary>
    public partial class PageOperai : Page
    {
        public PageOperai()
        {
            InitializeComponent();
            this.LB_OPERAI.DataContext = App.ThisApp.HandleData.OperaiList;

            // forza il focus
            LB_OPERAI.Focus();

            StringBuilder sb = new StringBuilder(); //Debug
            foreach (Operaio2 op in App.ThisApp.HandleData.OperaiList)
            {
                if (op == null) { break; };

                // The order of the checks sets precedence: company hours in progress win over
                // daily absence, which wins over an open entry. Only a worker matching none of
                // them gets the last colour.
                if (App.ThisApp.HandleData.ExistsOreAziendaInLav(op.OpeCod, false, sb))
        {
          op.OpeStatusColorString = "sc#1, 1, 0.27, 0";
        }
        else if (App.ThisApp.HandleData.ExistsTimbratura(CausaleTimbratura.OreAssenzaGiornaliera, true, false, true, false, false, op.OpeCod, 0, 0, sb))
        {
          op.OpeStatusColorString = "sc#1, 1, 0, 0";
        }
        else if (App.ThisApp.HandleData.GetDataEntrataSenzaUscita(op, false, sb) && op.ExistsEntrataSenzaUscita)
        {
          op.OpeStatusColorString = "sc#1, 0.00946, 0.5062, 0";
        }
        else
        {
          op.OpeStatusColorString = "sc#1, 0.35, 0.35, 0.35";
        }
      }

      App.ThisAppMainWnd.Cursor = Cursors.Arrow; //Debug

      // Handled at page level so clicks bubbling up from buttons inside list rows arrive here too.
      this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
    }


        private void ElabListBoxItem()
        {
            // recupera il dato selezionato
            Operaio2 op = null;
            if (this.LB_OPERAI.SelectedItem == null)
                return;
            try
            {
                op = (Operaio2)this.LB_OPERAI.SelectedItem;
            }
            catch (InvalidCastException)
            {
                return;
            }
            if (op == null)
                return;

            // forza refresh del dato
            StringBuilder sbError = new StringBuilder();
            // A failed refresh that reports text drops the worker from the list and stops. A
            // failure with no text goes on with the data already held.
            if (!DRAROTEC.Touch.Data.DAL.Oltre.Refresh(op, sbError, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_BO_DESCR_OPERAI))
            {
                if (sbError.Length > 0)
                {
                    App.ThisAppMainWnd.OurMessageBox(sbError.ToString(), MessageBoxButton.OK);

                    // elimina il dato dalla lista
                    this.LB_OPERAI.RemoveSelectedItem();

                    return;
                }
            }

            // termina forzatamente la selezione
            this.LB_OPERAI.UnselectAll();

            // imposta il dato selezionato
            App.ThisApp.OperaioSel = op;

            // esegue la pagina specifica
            OperaioWnd wnd = new OperaioWnd(false);
            // non fa nulla se il costruttore ha finito con dei messaggi
            if (!wnd.HasErrorsOnInit)
            {
                // imposta la relazione
                wnd.Owner = App.ThisAppMainWnd;
                // ShowDialog blocks, so the unblur runs only after the detail window closes.
                App.ThisAppMainWnd.Blur();
                // visualizza la pagina
                wnd.ShowDialog();
                // ricupera il fuoco sulla pagina principale
                App.ThisAppMainWnd.UnBlur(false);   // termina forzato per essere sicuri che non ci siano dei blur attivi
            }

            // visualizza eventuali messaggi
            if (wnd.HasMessages)
            {
                // Messages are shown even when the window was never opened because of errors at
                // construction.
                App.ThisAppMainWnd.OurMessageBox(wnd.Messages, MessageBoxButton.OK);
            }
        }

    #region EVENTI LOCALI
        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            // reagisce ai soli comandi della pagina (ci possono essere anche comandi delle finestre)
            if (!(e.OriginalSource is OurCmdButton)) { return; }
            // esegue la verifica del comando
            OurCmdButton ocb = e.OriginalSource as OurCmdButton;
            // Only buttons tagged BTN_DEL are handled here. Other commands, including the back
            // button raised by ESC, are left unhandled so they keep bubbling.
            if (ocb.Tag == null || !ocb.Tag.Equals("BTN_DEL"))
                return;

            // segnala l'evento gestito
            e.Handled = true;

            // conferma della cancellazione
            if (App.ThisAppMainWnd.OurMessageBox(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_DEL, MessageBoxButton.YesNo) == MessageBoxResult.No)
                { return; }

            // ricava l'oggetto da eliminare
            Operaio2 op = (Operaio2)this.LB_OPERAI.GetListBoxItem(e.OriginalSource);
            // This resolves the worker from the list row that holds the clicked delete button.
            if (op == null)
                return;

            // segna da eliminare
            op.IsCancellato = true;
            // The deletion flag is saved before the row leaves the list; a failed save keeps the
            // row and says why.
            StringBuilder sbError = new StringBuilder();
            if (!App.ThisApp.HandleData.Save(op, sbError))
            {
                op.IsCancellato = false;
                App.ThisAppMainWnd.OurMessageBox(sbError.Length > 0 ? sbError.ToString() : DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED, MessageBoxButton.OK);
                return;
            }

            // lo toglie dalla gliglia
            this.LB_OPERAI.RemoveItem(op);
        }
    #endregion

    #region EVENTI INTERFACCIA
        private void LB_OPERAI_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ElabListBoxItem();
        }

        private void LB_OPERAI_KeyDown(object sender, KeyEventArgs e)
        {
            // ignora se non si tratta dell'invio
            if (e.Key != Key.Return) { return; }

            ElabListBoxItem();
        }
        #endregion

        private void LB_OPERAI_MouseEnter(object sender, MouseEventArgs e)
        {
            LB_OPERAI.Focus();
        }

        private void PAGE_OPERAI_KeyDown(object sender, KeyEventArgs e)
        {
            // gestione per ESC
            if (e.Key == Key.Escape)
            {
                this.BTN_BACK_OPERAI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
            }
        }
    }
}
