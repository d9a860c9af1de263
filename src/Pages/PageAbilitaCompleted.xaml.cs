/*
 * Lets the user turn the behavior with ID CompletedEnabled on or off, taken from the UI controls
 * state held by the data layer. The constructor reloads that state and binds the behavior as the
 * page's DataContext. It then marks which of the two option buttons is current through their Tag
 * values. Each option button calls ElabScelta, which asks for confirmation, calls the data layer
 * to store the new value and, only if that succeeds, moves the "1" marker to the chosen button.
 * Escape raises the back button's click event as if it had been pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Resources.Properties;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;
using System.Text;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageAbilitaCompleted.xaml
    /// </summary>
    public partial class PageAbilitaCompleted : Page
    {
        public PageAbilitaCompleted()
        {            
            InitializeComponent();
            StringBuilder sbErrors = new StringBuilder();

            // The state is reloaded every time the page is built, so the page shows the stored
            // value and not a cached one; load errors are gathered in sbErrors and shown only
            // after the page is fully set up.
            App.ThisApp.HandleData.LoadUIControlsState(sbErrors, null);

            Behavior behVoiCompleted = App.ThisApp.HandleData.UIControlsState.GetBehavior(BehaviorIDs.CompletedEnabled);
            this.DataContext = behVoiCompleted;

            // Starts the button pair on the stored value, for example Abilitato true gives the
            // enable button "1" and the disable button "0".
            SetSelectedOption(behVoiCompleted.Abilitato);

            if (sbErrors.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(sbErrors.ToString(), MessageBoxButton.OK);
                sbErrors.Length = 0;
            }
        }

        private void BTN_ENABLE_ADD_Click(object sender, RoutedEventArgs e)
        {
            ElabScelta(true);
        }

        private void BTN_DISABLE_ADD_Click(object sender, RoutedEventArgs e)
        {
            ElabScelta(false);
        }

        private void PAGE_ABILITA_COMPLETED_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
            }
        }

        /// <summary>
        /// Tag "1" marks the current choice and "0" the other one; the two buttons always hold
        /// opposite values.
        /// </summary>
        private void SetSelectedOption(bool bEnabled)
        {
            if (bEnabled)
            {
                BTN_ENABLE_ADD.Tag = "1";
                BTN_DISABLE_ADD.Tag = "0";
            }
            else
            {
                BTN_ENABLE_ADD.Tag = "0";
                BTN_DISABLE_ADD.Tag = "1";
            }
        }

        private void ElabScelta(bool bEnable)
        {
            string strMsgOnOff = bEnable ? global::DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_COMPLETED_ON : global::DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_COMPLETED_OFF;
            // Answering No leaves the stored value and the buttons unchanged.
            if (App.ThisAppMainWnd.OurMessageBox(strMsgOnOff, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            StringBuilder err = new StringBuilder();            
            if (App.ThisApp.HandleData.UpdateEnableCompletedVoceSchedaLav4AllTF(bEnable, err))
            {
                // The update call may have written text into err; it is cleared so that only the
                // success text is shown.
                err.Length = 0;
                err.Append(global::DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_SET_OK).AppendLine().Append(global::DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_RESTART_TF);
                App.ThisAppMainWnd.OurMessageBox(err.ToString(), MessageBoxButton.OK);

                // The marker moves only after a successful store, so the buttons never show a
                // value that was not saved.
                SetSelectedOption(bEnable);
            }
            else
            {
                // If the update reported failure without giving a reason, a generic failure text
                // is used so the user still sees a message.
                if (err.Length == 0)
                {
                    err.Append(global::DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_SET_FAILED);
                }
                App.ThisAppMainWnd.OurMessageBox(err.ToString(), MessageBoxButton.OK);
            }
        }
    }
}
