/*
 * Shows the worker activities bound to AttivitaOperaiList and lets the user open one for editing
 * or delete it. Choosing an item reloads it through HandleData.ReLoadMansione and stores it in
 * App.ThisApp.MansioneSel. Unless its code is below 9, it then opens MansioneWnd modally with the
 * main window blurred. Delete buttons are handled by a page-level handler for CmdBtnClickEvent.
 * That handler asks for confirmation, marks the item cancelled and saves it. Escape raises the
 * back button's click event.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Input;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;
using Properties = DRAROTEC.Touch.Resources.Properties;

namespace DRAROTEC.Touch.TouchFlowManager
{
    public partial class PageMansioni: Page
    {
        #region Constructors
        public PageMansioni()
        {
            InitializeComponent();

            // With Source set and no Path, the list object itself becomes the items source.
            Binding binding = new Binding();
            binding.Source = App.ThisApp.HandleData.AttivitaOperaiList;
            LB_ATTIVITA_OPERAI.SetBinding(ItemsControl.ItemsSourceProperty, binding);

            LB_ATTIVITA_OPERAI.Focus();

            // Registered on the page for CmdBtnClickEvent; OnCmdBtnClick acts only on buttons
            // tagged BTN_DEL and leaves all others unhandled.
            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
        }
        #endregion

        #region Events handlers
        /// <summary>
        /// Returns silently when nothing is selected or the selection is not an AttivitaOperai.
        /// </summary>
        private void ElabListBoxItem()
        {
            AttivitaOperai SELECTED_ATTIVITA = null;

            if (LB_ATTIVITA_OPERAI.SelectedItem == null)
                return;

            try
            {
                SELECTED_ATTIVITA = (AttivitaOperai)LB_ATTIVITA_OPERAI.SelectedItem;
            }
            catch (InvalidCastException)
            {
                return;
            }

            if (SELECTED_ATTIVITA == null)
                return;

            // When the reload fails, MansioneSel is not changed and the list selection is kept.
            if (!ReLoadMansione(SELECTED_ATTIVITA))
                return;

            App.ThisApp.MansioneSel = SELECTED_ATTIVITA;

            LB_ATTIVITA_OPERAI.UnselectAll();

            // Codes below 9 are refused, so 8 shows the message and 9 opens the window.
            // MansioneSel has already been set to the refused item at this point.
            if (App.ThisApp.MansioneSel.AttOpeCod < 9)
            {
                App.ThisAppMainWnd.OurMessageBox(Properties.Resources.USRMSGTXT_NO_UPD_ATTPREDEF, MessageBoxButton.OK);
                LB_ATTIVITA_OPERAI.Focus();
                return;
            }

            MansioneWnd mansione_wnd = new MansioneWnd(false);

            // A window that reports errors on initialisation is not shown, though its messages are
            // still displayed afterwards.
            if (!mansione_wnd.HasErrorsOnInit)
            {
                mansione_wnd.Owner = App.ThisAppMainWnd;
                App.ThisAppMainWnd.Blur();
                mansione_wnd.ShowDialog();
                App.ThisAppMainWnd.UnBlur(false);
            }

            if (mansione_wnd.HasMessages)
                App.ThisAppMainWnd.OurMessageBox(mansione_wnd.Messages, MessageBoxButton.OK);
        }

        /// <summary>
        /// Returns the data layer's result and shows any text it wrote, even when the reload
        /// succeeded.
        /// </summary>
        private Boolean ReLoadMansione(AttivitaOperai ATTIVITA_SEL)
        {
            Boolean res = false;
            StringBuilder messages = new StringBuilder();

            res = App.ThisApp.HandleData.ReLoadMansione(ATTIVITA_SEL, messages);

            if (messages.Length > 0)
                App.ThisAppMainWnd.OurMessageBox(messages.ToString(), MessageBoxButton.OK);

            return res;
        }

        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is OurCmdButton))
                return;

            OurCmdButton btn = e.OriginalSource as OurCmdButton;

            if (btn.Tag == null || !btn.Tag.Equals("BTN_DEL"))
                return;

            // The event is marked handled before the item lookup, so a BTN_DEL click that yields
            // no item is also consumed without further action.
            e.Handled = true;

            AttivitaOperai item = LB_ATTIVITA_OPERAI.GetListBoxItem(e.OriginalSource) as AttivitaOperai;

            // Null when the lookup does not produce an AttivitaOperai, and then nothing is
            // deleted.
            if (item == null)
                return;

            if (App.ThisAppMainWnd.OurMessageBox(Properties.Resources.USRMSGTXT_CONF_DEL, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                LB_ATTIVITA_OPERAI.Focus();
                return;
            }

            // The item is marked as cancelled and saved rather than removed from the store. Only
            // once saved is it taken out of the list shown; a failed save keeps it and says why.
            item.IsCancellato = true;
            StringBuilder messages = new StringBuilder();
            if (App.ThisApp.HandleData.Save(item, messages))
                LB_ATTIVITA_OPERAI.RemoveItem(item);
            else
            {
                // The flag is reset after a failed save, so the item that stays in the list is not
                // left marked as cancelled.
                item.IsCancellato = false;
                App.ThisAppMainWnd.OurMessageBox(messages.Length > 0 ? messages.ToString() : Properties.Resources.USRMSGTXT_MEM_FAILED, MessageBoxButton.OK);
            }
        }

        private void LB_ATTIVITA_OPERAI_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ElabListBoxItem();
        }

        private void LB_ATTIVITA_OPERAI_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ElabListBoxItem();
        }

        private void PAGE_MANSIONI_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                BTN_BACK_MANSIONI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
        }

        private void LB_ATTIVITA_OPERAI_MouseEnter(object sender, MouseEventArgs e)
        {
            LB_ATTIVITA_OPERAI.Focus();
        }
        #endregion
    }
}
