/*
 * Shows and changes the on/off option stored under BehaviorIDs.VISUALIZZA_PREZZO_VOCI_PREDEF_SL.
 * The constructor loads the UI control states, binds the behavior returned by GetBehavior as
 * DataContext with no fallback object, and marks the button that matches its Abilitato flag. Both
 * buttons go through ElabScelta, which asks for confirmation and calls
 * UpdateEnablePrezzoVocePredefSchedaLav4AllTF. It re-marks the buttons only on success and
 * otherwise shows the collected error text.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Touch.Data;
using Properties = DRAROTEC.Touch.Resources.Properties;
using DRAROTEC.Windows;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageVisualizzaPrezzoVociPredef.xaml
    /// </summary>
    public partial class PageVisualizzaPrezzoVociPredef : Page
    {
        public PageVisualizzaPrezzoVociPredef()
        {
            InitializeComponent();

            var sbErrs = new StringBuilder();
            App.ThisApp.HandleData.LoadUIControlsState(sbErrs);

            // SCHEDA
            var behavior = App.ThisApp.HandleData.UIControlsState.GetBehavior(BehaviorIDs.VISUALIZZA_PREZZO_VOCI_PREDEF_SL);
            this.DataContext = behavior;

            // Reads Abilitato straight from the object returned by GetBehavior.
            SetSelectedOption(behavior.Abilitato);

            if (sbErrs.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(sbErrs.ToString(), MessageBoxButton.OK);
                sbErrs.Length = 0;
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

        private void PAGE_VISUALIZZA_PREZZO_VOCIPREDEF_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape raises the back button's CmdBtnClickEvent, so it takes the same route as
                // pressing that button.
                BTN_BACK_TERMINALI.RaiseRoutedEvent(Windows.Controls.UserControls.OurCmdButton.CmdBtnClickEvent);
            }
        }

        private void SetSelectedOption(bool bEnabled)
        {
            // The button that matches the state gets Tag "1" and the other gets "0"; for example,
            // bEnabled true gives the enable button "1" and the disable button "0".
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
            var strMsg = bEnable ? Properties.Resources.USRMSGTXT_CONF_PREZZO_ON : Properties.Resources.USRMSGTXT_CONF_PREZZO_OFF;
            // Answering No leaves stored data and button marks as they were.
            if (App.ThisAppMainWnd.OurMessageBox(strMsg, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            var sbErrs = new StringBuilder();
            // On success, any text in sbErrs is replaced by the saved message plus the restart
            // notice, and the buttons switch to the new choice.
            if (App.ThisApp.HandleData.UpdateEnablePrezzoVocePredefSchedaLav4AllTF(bEnable, sbErrs))
            {
                sbErrs.Length = 0;
                sbErrs.Append(Properties.Resources.USRMSGTXT_MEM_SET_OK).AppendLine().Append(Properties.Resources.USRMSGTXT_RESTART_TF);
                App.ThisAppMainWnd.OurMessageBox(sbErrs.ToString(), MessageBoxButton.OK);
                SetSelectedOption(bEnable);
            }
            else
            {
                // A failure without a message from the update falls back to a generic failure
                // text, so the user always gets a reply.
                if (sbErrs.Length == 0)
                {
                    sbErrs.Append(Properties.Resources.USRMSGTXT_MEM_SET_FAILED);
                }
                App.ThisAppMainWnd.OurMessageBox(sbErrs.ToString(), MessageBoxButton.OK);
            }
        }
    }
}
