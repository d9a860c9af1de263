/*
 * Lists the work types held by App.ThisApp.HandleData in LB_TIPOLAV and lets the user edit or
 * delete them. A click or Return opens a TipologiaLavWnd editor for the selected item. Delete, or
 * a row button tagged BTN_DEL_ITEM, asks for confirmation, checks CanDeleteTipologiaLav and then
 * deletes. m_TipoLavSel carries the item to delete from the event handlers into
 * DeleteSelectedItem. The item marked IsDefault is selected on load and again after each edit.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;



using DRAROTEC.Windows;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using System.Windows.Controls.Primitives;
using DRAROTEC.Touch.Resources.Properties;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageTipologieLav.xaml
    /// </summary>
    public partial class PageTipologieLav : Page
    {
        /// <summary>
        /// Item DeleteSelectedItem acts on; when null it falls back to the list's selection, and it
        /// is cleared after a successful delete.
        /// </summary>
        private TipologiaLav m_TipoLavSel = null;

        public PageTipologieLav()
        {
            InitializeComponent();

            LB_TIPOLAV.DataContext = App.ThisApp.HandleData.TipologieLav;

            // Catches the routed click of any OurCmdButton inside the page, including buttons
            // inside list rows; OnCmdBtnClick keeps only the delete ones.
            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
        }

        /// <summary>
        /// Selects the first non-null item with IsDefault set; if none is marked, the current
        /// selection is left as it is.
        /// </summary>
        private void SelectDefaultItem()
        {
            foreach (TipologiaLav wTipoLav in App.ThisApp.HandleData.TipologieLav)
            {
                if (wTipoLav != null && wTipoLav.IsDefault)
                {
                    LB_TIPOLAV.SelectedItem = wTipoLav;
                    break;
                }
            }
        }

        private void LB_TIPOLAV_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ModifyListBoxItem();
            }
            else if (e.Key == Key.Delete)
            {
                // Cleared so the keyboard delete uses the current selection rather than an item
                // left over from an earlier row-button press.
                m_TipoLavSel = null;
                DeleteSelectedItem();
            }
        }

        private void LB_TIPOLAV_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ModifyListBoxItem();
        }

        private void PAGE_TIPOLAV_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape raises the back button's own click event, so it behaves exactly like
                // pressing BTN_BACK_TIPOLAV.
                BTN_BACK_TIPOLAV.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
            }
        }

        private void LB_TIPOLAV_Loaded(object sender, RoutedEventArgs e)
        {
            SelectDefaultItem();
        }

        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            // Clicks from other buttons, or with another Tag, are not marked handled and keep
            // bubbling.
            if (!(e.OriginalSource is OurCmdButton))
                return;

            OurCmdButton wBtn = e.OriginalSource as OurCmdButton;
            if (wBtn.Tag == null)
                return;

            if (!wBtn.Tag.Equals("BTN_DEL_ITEM"))
                return;

            e.Handled = true;

            // The item is taken from the clicked button rather than from the selection, so a row's
            // button deletes that row even when it is not selected.
            m_TipoLavSel = (TipologiaLav)LB_TIPOLAV.GetListBoxItem(e.OriginalSource);
            DeleteSelectedItem();
        }

        /// <summary>
        /// Steps run in this order: user confirmation, the CanDeleteTipologiaLav check, then the
        /// delete. Only a successful delete removes the item from the list. Any text gathered in
        /// wMsg is shown at the end, whether the delete succeeded or failed.
        /// </summary>
        private void DeleteSelectedItem()
        {
            StringBuilder wMsg = new StringBuilder();

            if (m_TipoLavSel == null)
            {
                try
                {
                    // A selected object that is not a TipologiaLav throws here and ends the delete
                    // silently; an empty selection casts to null and is stopped by the next check.
                    m_TipoLavSel = (TipologiaLav)LB_TIPOLAV.SelectedItem;
                }
                catch (InvalidCastException)
                {
                    return;
                }
            }

            if (m_TipoLavSel == null)
                return;

            if (App.ThisAppMainWnd.OurMessageBox(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_DEL, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                // Answering No returns focus to the list so keyboard handling keeps working.
                LB_TIPOLAV.Focus();
                return;
            }

            if (!App.ThisApp.HandleData.CanDeleteTipologiaLav(m_TipoLavSel, wMsg))
            {
                // When deletion is not allowed, the reason collected in wMsg is shown and nothing
                // is deleted.
                App.ThisAppMainWnd.OurMessageBox(wMsg.ToString(), MessageBoxButton.OK);
                return;
            }

            if (App.ThisApp.HandleData.DeleteTipologiaLav(m_TipoLavSel, wMsg))
            {
                LB_TIPOLAV.RemoveItem(m_TipoLavSel);
                m_TipoLavSel = null;
            }

            if (wMsg.Length > 0)
                App.ThisAppMainWnd.OurMessageBox(wMsg.ToString(), MessageBoxButton.OK);
        }

        /// <summary>
        /// Hands the selected item to the editor through App.ThisApp.TipoLavSel, which is set
        /// before the dialog is created, and runs the dialog modally.
        /// </summary>
        private void ModifyListBoxItem()
        {
            TipologiaLav wTipoModificata = null;
            if (LB_TIPOLAV.SelectedItem == null)
                return;

            try
            {
                wTipoModificata = (TipologiaLav)LB_TIPOLAV.SelectedItem;
            }
            catch (InvalidCastException)
            {
                return;
            }

            if (wTipoModificata == null)
                return;

            // The selection is cleared before the dialog opens; SelectDefaultItem sets it again
            // once the dialog closes.
            LB_TIPOLAV.UnselectAll();

            App.ThisApp.TipoLavSel = wTipoModificata;

            TipologiaLavWnd wTipoLavWnd = new TipologiaLavWnd(false);
            // A dialog that reports errors while initialising is never shown, but its messages are
            // still displayed below.
            if (!wTipoLavWnd.HasErrorsOnInit)
            {
                wTipoLavWnd.Owner = App.ThisAppMainWnd;
                // The main window stays blurred only while the modal dialog is open.
                App.ThisAppMainWnd.Blur();
                wTipoLavWnd.ShowDialog();
                App.ThisAppMainWnd.UnBlur(false);
            }

            if (wTipoLavWnd.HasMessages)
                App.ThisAppMainWnd.OurMessageBox(wTipoLavWnd.Messages, MessageBoxButton.OK);

            SelectDefaultItem();
        }
    }
}
