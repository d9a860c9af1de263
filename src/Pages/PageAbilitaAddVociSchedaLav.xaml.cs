/*
 * Lets the operator switch on or off the behavior stored under BH_ADD_VOCI_SCHEDA_LAV. The
 * constructor reloads the UI controls state, binds that behavior as DataContext and marks the
 * button that matches its Abilitato value. Both choice buttons go through ElabScelta, which asks
 * for confirmation, writes the value through UpdateEnableAddVociSchedaLav4AllTF and moves the
 * marking only when the write succeeds. Messages from loading or writing are gathered in a
 * StringBuilder and shown in one message box.
 */
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Touch.Data;
using DRAROTEC.Windows;
using DRAROTEC.Touch.Resources.Properties;

namespace DRAROTEC.Touch.TouchFlowManager
{
    public partial class PageAbilitaAddVociSchedaLav : Page
    {
        public PageAbilitaAddVociSchedaLav()
        {
            InitializeComponent();

            // Collects messages written while loading; they are shown only after the page is
            // bound, and only if any were written.
            System.Text.StringBuilder oLogBuilder = new StringBuilder();
            App.ThisApp.HandleData.LoadUIControlsState(oLogBuilder);
            Data.Behavior currBehavior = App.ThisApp.HandleData.UIControlsState.GetBehavior(BehaviorIDs.BH_ADD_VOCI_SCHEDA_LAV);
            this.DataContext = currBehavior;
            // Sets the Tags from the stored value so the page opens with the current choice
            // marked.
            this.SetSelectedOption(currBehavior.Abilitato);
            if (oLogBuilder.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(oLogBuilder.ToString(), MessageBoxButton.OK);
                oLogBuilder.Length = 0;
            }
        }

        #region ASSOCIAZIONI CON ELEMENTI GRAFICI
        private void BTN_ENABLE_ADD_Click(object sender, RoutedEventArgs e)
        {
            ElabScelta(true);
        }
        private void BTN_DISABLE_ADD_Click(object sender, RoutedEventArgs e)
        {
            ElabScelta(false);
        }
        #endregion ASSOCIAZIONI CON ELEMENTI GRAFICI

        #region GESTIONE TASTIERA
        private void PAGE_ABILITA_ADDVOCI_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape raises the back button's own click event, so leaving by keyboard takes
                // the same route as tapping the button.
                this.BTN_BACK_TERMINALI.RaiseRoutedEvent(DRAROTEC.Touch.Windows.Controls.UserControls.OurCmdButton.CmdBtnClickEvent);
            }
        }
        #endregion GESTIONE TASTIERA

        #region METODI PRIVATI
        /// <summary>
        /// seleziona corretto TAG su pulsanti scelta
        /// </summary>
        /// <param name="bEnabled">true==>Abilitato , false==>Disabilitato</param>
        private void SetSelectedOption(bool bEnabled)
        {
            // Exactly one of the two buttons carries "1" and the other "0"; the enable button gets
            // "1" when bEnabled is true.
            if (bEnabled == true)
            {
                this.BTN_ENABLE_ADD.Tag = "1";
                this.BTN_DISABLE_ADD.Tag = "0";
            }
            else
            {
                this.BTN_ENABLE_ADD.Tag = "0";
                this.BTN_DISABLE_ADD.Tag = "1";
            }
        }

        private void ElabScelta(bool bEnable)
        {
            string strMsg = bEnable == true ? DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_ADDVOCI_ON : DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_ADDVOCI_OFF;
            // Only an explicit No cancels; any other result goes on to save.
            if (App.ThisAppMainWnd.OurMessageBox(strMsg, MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            System.Text.StringBuilder oLogBuilder = new StringBuilder();

            // The update may write its own messages into the builder; on success they are cleared
            // and replaced by the saved-plus-restart text.
            if (App.ThisApp.HandleData.UpdateEnableAddVociSchedaLav4AllTF(bEnable, oLogBuilder) == true)
            {
                oLogBuilder.Length = 0;
                oLogBuilder.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_SET_OK).AppendLine().Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_RESTART_TF);
                App.ThisAppMainWnd.OurMessageBox(oLogBuilder.ToString(), MessageBoxButton.OK);

                // The marking changes only after a successful write, so it keeps matching the
                // stored value.
                this.SetSelectedOption(bEnable);
            }
            else
            {
                // A failure that wrote no message still shows the generic failure text instead of
                // an empty box.
                if (oLogBuilder.Length == 0)
                    oLogBuilder.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_SET_FAILED);
                App.ThisAppMainWnd.OurMessageBox(oLogBuilder.ToString(), MessageBoxButton.OK);
            }
        }
        #endregion METODI PRIVATI
    }
}
