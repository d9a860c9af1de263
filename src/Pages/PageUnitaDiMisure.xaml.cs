/*
 * Lists the units of measure held in HandleData.UnitaDiMisure and lets the user edit or delete
 * them. Return or a left-button release opens the selected unit in UnitaDiMisuraWnd through
 * ModifyListBoxItem. The Delete key, or a command button tagged BTN_DEL_ITEM, leads to
 * DeleteSelectedItem. The field m_UnitaDiMisuraSel carries the unit to delete from the caller into
 * DeleteSelectedItem: the Delete key clears it so the list's selection is used, while the command
 * button sets it from the clicked button. A deletion needs a confirmation, a positive
 * CanDeleteUnitaDiMisura check and a successful DeleteUnitaDiMisura before the item leaves the
 * list.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageUnitaDiMisure.xaml
    /// </summary>
    public partial class PageUnitaDiMisure : Page
    {
        /// <summary>
        /// Unit chosen for deletion; when null, DeleteSelectedItem falls back to the list box's
        /// selected item. It is reset to null after a successful delete.
        /// </summary>
        UnitaDiMisura m_UnitaDiMisuraSel;

        #region Constructors
        public PageUnitaDiMisure()
        {
            InitializeComponent();
            LB_UNITA_DI_MISURE.DataContext = App.ThisApp.HandleData.UnitaDiMisure;
            // Catches CmdBtnClickEvent bubbling from any OurCmdButton on the page; OnCmdBtnClick
            // decides which of them it handles.
            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(this.OnCmdBtnClick));
        }
        #endregion Constructors

        #region Event Handling
        private void LB_UNITA_DI_MISURE_KeyDown(object sender, KeyEventArgs e)
        {
            // ESC: gestione dagli shortcut a livello di Pagina
            if (e.Key == Key.Return)
            {
                ModifyListBoxItem();
            }
            else if (e.Key == Key.Delete)
            {
                // Clearing the field makes DeleteSelectedItem use the current selection, not a
                // unit left over from an earlier button click.
                m_UnitaDiMisuraSel = null;
                DeleteSelectedItem();
            }
        }

        private void LB_UNITA_DI_MISURE_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ModifyListBoxItem();
        }

        private void PAGE_UNITA_DI_MISURE_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                BTN_BACK_UNITA_DI_MISURE.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
            }
        }

        private void LB_UNITA_DI_MISURE_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion Event Handling

        #region Command Event
        // questo metodo viene richiamato a fronte della propagazione dell'evento del comando UI

        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is OurCmdButton))
            {
                return;
            }

            var btn = (e.OriginalSource as OurCmdButton);
            if (btn.Tag == null)
            {
                return;
            }

            // Events from buttons whose Tag is not BTN_DEL_ITEM are left with Handled false and
            // keep bubbling.
            if (!btn.Tag.Equals("BTN_DEL_ITEM"))
            {
                return;
            }

            e.Handled = true;

            // The unit is found from the clicked button through GetListBoxItem, so it need not
            // match the list's selection; a result that is not a UnitaDiMisura makes this cast
            // throw.
            m_UnitaDiMisuraSel = (UnitaDiMisura)LB_UNITA_DI_MISURE.GetListBoxItem(e.OriginalSource);

            DeleteSelectedItem();
        }
        #endregion Command Event

        #region Private Method
        private void DeleteSelectedItem()
        {
            var sbErr = new StringBuilder();

            // Fallback for the Delete key: a selected item that is not a UnitaDiMisura makes the
            // cast throw, and the method quits without a message.
            if (m_UnitaDiMisuraSel == null)
            {
                try
                {
                    m_UnitaDiMisuraSel = (UnitaDiMisura)LB_UNITA_DI_MISURE.SelectedItem;
                }
                catch (InvalidCastException)
                {
                    return;
                }
            }

            if (m_UnitaDiMisuraSel == null)
            {
                return;
            }

            // On No, focus goes back to the list and nothing is deleted.
            if (App.ThisAppMainWnd.OurMessageBox(global::DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_DEL, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                this.LB_UNITA_DI_MISURE.Focus(); // toglie il focus al pulsante annulla
                return;
            }

            // If the unit may not be deleted, the reason collected in sbErr is shown and no delete
            // is tried.
            if (!App.ThisApp.HandleData.CanDeleteUnitaDiMisura(m_UnitaDiMisuraSel, sbErr))
            {
                App.ThisAppMainWnd.OurMessageBox(sbErr.ToString(), MessageBoxButton.OK);
                return;
            }

            // The list item is removed and the field cleared only when the delete reports success;
            // any text in sbErr is shown afterwards either way.
            if (App.ThisApp.HandleData.DeleteUnitaDiMisura(m_UnitaDiMisuraSel, sbErr))
            {
                LB_UNITA_DI_MISURE.RemoveItem(m_UnitaDiMisuraSel);
                m_UnitaDiMisuraSel = null;
            }

            if (sbErr.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(sbErr.ToString(), MessageBoxButton.OK);
            }
        }

        private void ModifyListBoxItem()
        {
            UnitaDiMisura UnitaMisura = null;

            // A missing selection or one that is not a UnitaDiMisura ends the edit silently.
            if (LB_UNITA_DI_MISURE.SelectedItem == null)
            {
                return;
            }

            try
            {
                UnitaMisura = (UnitaDiMisura)LB_UNITA_DI_MISURE.SelectedItem;     // may raise InvalidCastException
            }
            catch (InvalidCastException)
            {
                return;
            }

            if (UnitaMisura == null)
            {
                return;
            }

            LB_UNITA_DI_MISURE.UnselectAll();

            // The window gets the unit through App.ThisApp.UnitaDiMisuraSel, not a constructor
            // argument, so this must be set before the window is created.
            App.ThisApp.UnitaDiMisuraSel = UnitaMisura;

        UnitaDiMisuraWnd win = new UnitaDiMisuraWnd(false); // la finestra di modifica è aperta in modalità lettura/scrittura
            // The dialog opens only if its initialization reported no errors; the main window is
            // blurred while it is modal and unblurred once ShowDialog returns.
            if (!win.HasErrorsOnInit)
            {
                win.Owner = App.ThisAppMainWnd;
                App.ThisAppMainWnd.Blur();
                win.ShowDialog();
                App.ThisAppMainWnd.UnBlur(false);
            }

            // Messages gathered by the window are shown whether or not it was opened, so init
            // errors also reach the user.
            if (win.HasMessages)
            {
                App.ThisAppMainWnd.OurMessageBox(win.Messages, MessageBoxButton.OK);
            }
        }
        #endregion Private Method
    }
}
