/*
 * Lets the user switch one on/off setting for every terminal at once, from a list holding just the
 * on and off items. The constructor fills that list and preselects the value the first terminal
 * currently holds. A click, or Return on the list, runs ElabListBoxItem, which asks for
 * confirmation, passes the chosen value to UpdateEnableEntUsc4AllTF and reports the outcome in a
 * message box. Escape raises the back button's click event, so leaving by keyboard takes the same
 * path as pressing that button.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Data;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;
using Properties = DRAROTEC.Touch.Resources.Properties;

namespace DRAROTEC.Touch.TouchFlowManager
{
    public partial class PageAbilitaBtnEntUsc : Page
    {
        #region Constructors
        public PageAbilitaBtnEntUsc()
        {

            InitializeComponent();

            // On and off; the state in use (on the first terminal) is shown selected.
            LB_BTN_ENTUSC.ItemsSource = new ItemBaseList(ItemOnOffTypes.Enabled, ItemOnOffTypes.Disabled);
            // With no terminals loaded, nothing is preselected.
            if (App.ThisApp.HandleData.Terminali.Count > 0)
                LB_BTN_ENTUSC.SelectedIndex = App.ThisApp.HandleData.Terminali[0].ConBottoniEntUsc ? 0 : 1;
            LB_BTN_ENTUSC.Focus();
        }
        #endregion

        #region Events handlers
        private void LB_BTN_ENTUSC_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ElabListBoxItem();
        }

        private void LB_BTN_ENTUSC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ElabListBoxItem();
        }

        private void PAGE_ABILITA_BTN_ENTUSC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns silently when nothing is selected or the selection is not a TouchItemBase;
        /// otherwise it confirms, updates all terminals and shows the result.
        /// </summary>
        private void ElabListBoxItem()
        {
            TouchItemBase item = null;

            if (LB_BTN_ENTUSC.SelectedItem == null)
                return;

            try
            {
                item = (TouchItemBase)LB_BTN_ENTUSC.SelectedItem;
            }
            catch (InvalidCastException)
            {
                return;
            }

            if (item == null)
                return;

            // The selection is cleared before the question, so answering No also leaves nothing
            // selected.
            LB_BTN_ENTUSC.UnselectAll();

            if (App.ThisAppMainWnd.OurMessageBox(Properties.Resources.USRMSGTXT_CONF_ENTUSC_ONOFF, MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            StringBuilder messages = new StringBuilder();
            // Enabled maps to true; Disabled, or any other type, maps to false.
            Boolean IS_ENABLED = item.OnOffType == ItemOnOffTypes.Enabled;

            if (App.ThisApp.HandleData.UpdateEnableEntUsc4AllTF(IS_ENABLED, messages))
            {
                // Any text the update wrote on success is dropped and replaced by the saved
                // message plus the restart notice.
                messages.Length = 0;
                messages.
                    Append(Properties.Resources.USRMSGTXT_MEM_SET_OK).
                    AppendLine().
                    Append(Properties.Resources.USRMSGTXT_RESTART_TF);

                App.ThisAppMainWnd.OurMessageBox(messages.ToString(), MessageBoxButton.OK);
            }
            else
            {
                // A failure shows the update's own text, and falls back to the generic one only
                // when it wrote none.
                if (messages.Length == 0)
                    messages.Append(Properties.Resources.USRMSGTXT_MEM_SET_FAILED);

                App.ThisAppMainWnd.OurMessageBox(messages.ToString(), MessageBoxButton.OK);
            }
        }
        #endregion
    }
}
