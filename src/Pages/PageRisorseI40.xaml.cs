/*
 * Lists the RisorsaI40 items from the data layer, lets the user edit one in a modal window, and
 * lets the user delete one after confirmation. Return or a left click on the list opens the edit
 * window for the selected item. The Delete key or a row's delete button goes to
 * DeleteSelectedItem. That method checks CanDeleteRisorsaI40 before it calls DeleteRisorsaI40 and
 * removes the item from the list. The field m_RisorsaI40Sel carries the item to delete from the
 * handlers into DeleteSelectedItem; when it is null, the list's current selection is used instead.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Data.DAL;
using DRAROTEC.Touch.Resources.Properties;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageRisorsei40.xaml
    /// </summary>
    public partial class PageRisorseI40 : Page
    {
		/// <summary>
		/// The item to delete. It is set to a row's item by the row delete button and reset to null
		/// by the Delete key so the list selection is used. It is cleared after a successful delete
		/// and otherwise keeps its last value.
		/// </summary>
		private RisorsaI40 m_RisorsaI40Sel;

		public PageRisorseI40()
        {            
            InitializeComponent();
		
			LB_RISORSE_I40.DataContext = App.ThisApp.HandleData.RisorseI40;

            // Command button clicks bubble up to the page, including those from buttons inside
            // list rows; OnCmdBtnClick picks out the ones tagged BTN_DEL_ITEM.
            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
        }

        private void LB_RISORSE_I40_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ModifyListBoxItem();
            }
            else if (e.Key == Key.Delete)
            {
                // Reset first so that an item left over from an earlier row-button delete is not
                // used in place of the current selection.
                m_RisorsaI40Sel = null;
                DeleteSelectedItem();
            }
        }

        private void LB_RISORSE_I40_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ModifyListBoxItem();
        }

        private void PAGE_RISORSE_I40_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                BTN_BACK_RISORSE_I40.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
            }
        }

        private void LB_RISORSE_I40_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            // Clicks whose original source is not an OurCmdButton are ignored.
            if (!(e.OriginalSource is OurCmdButton))
            {
                return;
            }
            OurCmdButton oBtn = e.OriginalSource as OurCmdButton;
            if (oBtn.Tag != null)
            {
                if (oBtn.Tag.Equals("BTN_DEL_ITEM"))
                {
                    // Marked handled so the click does not bubble further; the item in the row
                    // holding the pressed button is used, not the list selection.
                    e.Handled = true;
                    m_RisorsaI40Sel = (RisorsaI40)LB_RISORSE_I40.GetListBoxItem(e.OriginalSource);
                    DeleteSelectedItem();
                }
            }
        }

        private void DeleteSelectedItem()
        {
            StringBuilder sbErrors = new StringBuilder();
            // With no item given, the list selection is used. A selected object that is not a
            // RisorsaI40 makes the cast throw and the method returns silently; no selection gives
            // null and returns at the next check.
            if (m_RisorsaI40Sel == null)
            {
                try
                {
                    m_RisorsaI40Sel = (RisorsaI40)LB_RISORSE_I40.SelectedItem;
                }
                catch (InvalidCastException)
                {
                    return;
                }
            }
            if (m_RisorsaI40Sel == null)
            {
                return;
            }

            if (App.ThisAppMainWnd.OurMessageBox(global::DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_DEL, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                // Focus goes back to the list so the keyboard keeps working on it after a cancel.
                LB_RISORSE_I40.Focus();
                return;
            }

            if (!App.ThisApp.HandleData.CanDeleteRisorsaI40(m_RisorsaI40Sel, sbErrors))
            {
                // Returns after showing the reasons, so the same errors are not shown again by the
                // final check.
                App.ThisAppMainWnd.OurMessageBox(sbErrors.ToString(), MessageBoxButton.OK);
                return;
            }
            else
            {
                // The item is removed from the list and the field cleared only if the delete
                // succeeds; otherwise the item stays and the errors are shown below.
                if (App.ThisApp.HandleData.DeleteRisorsaI40(m_RisorsaI40Sel, sbErrors))
                {
                    LB_RISORSE_I40.RemoveItem(m_RisorsaI40Sel);
                    m_RisorsaI40Sel = null;
                }
            }

            // Also shows any text DeleteRisorsaI40 appended, whether it succeeded or not.
            if (sbErrors.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(sbErrors.ToString(), MessageBoxButton.OK);
            }
        }

        private void ModifyListBoxItem()
        {
            RisorsaI40 oRisorsaI40Sel = null;
            if (LB_RISORSE_I40.SelectedItem == null)
            {
                return;
            }
            StringBuilder sbErrs = new StringBuilder();
            try
            {
                oRisorsaI40Sel = (RisorsaI40)LB_RISORSE_I40.SelectedItem;

                // A false result opens no window only when it comes with error text; then the item
                // is also dropped from the list. A false result with empty sbErrs goes on to the
                // edit window.
                if (Oltre.Refresh(oRisorsaI40Sel, sbErrs, global::DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_BO_DESCR_RIS40) == false && sbErrs.Length > 0)
                {
                    App.ThisAppMainWnd.OurMessageBox(sbErrs.ToString(), MessageBoxButton.OK);
                    LB_RISORSE_I40.RemoveSelectedItem();
                    return;
                }
            }
            catch (InvalidCastException)
            {
                return;
            }           
            if (oRisorsaI40Sel == null)
            {
                return;
            }
            // The selection is cleared and the item is stored on the app before the edit window is
            // created.
            LB_RISORSE_I40.UnselectAll();
            App.ThisApp.RisorsaI40Sel = oRisorsaI40Sel;
            RisorsaI40Wnd oRisorsaI40Wnd = new RisorsaI40Wnd(false);
            // The window is shown only if it set itself up without errors, with the main window
            // blurred while the modal dialog is open.
            if (!oRisorsaI40Wnd.HasErrorsOnInit)
            {
                oRisorsaI40Wnd.Owner = App.ThisAppMainWnd;
                App.ThisAppMainWnd.Blur();
                oRisorsaI40Wnd.ShowDialog();
                App.ThisAppMainWnd.UnBlur(false);
            }
            // Reloads the item's info after the window closes, or after it failed to open.
            App.ThisApp.HandleData.LoadRisorsaI40Info(oRisorsaI40Sel, sbErrs);
            if (oRisorsaI40Wnd.HasMessages)
            {
                App.ThisAppMainWnd.OurMessageBox(oRisorsaI40Wnd.Messages, MessageBoxButton.OK);
            }
        }
    }
}
