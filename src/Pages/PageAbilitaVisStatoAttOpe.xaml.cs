/*
 * Shows and changes the on/off option stored under BehaviorIDs.VIS_STATO_ATTOPE_OPT. The
 * constructor loads the UI control states, takes that behavior (or creates an enabled one), binds
 * it as DataContext and marks the button that matches its state. Both buttons go through
 * ElabScelta. It asks for confirmation, calls UpdateEnableVisStatoAttOpe4AllTF and re-marks the
 * buttons only when that call succeeds. Errors are gathered in a StringBuilder and shown in a
 * message box.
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
    /// Interaction logic for PageAbilitaVisStatoAttOpe.xaml
    /// </summary>
    public partial class PageAbilitaVisStatoAttOpe : Page
    {
        public PageAbilitaVisStatoAttOpe()
        {
            InitializeComponent();

            var sbErrs = new StringBuilder();
            // Errors from loading go into sbErrs and are shown only at the end of the constructor,
            // after the page is already bound.
            App.ThisApp.HandleData.LoadUIControlsState(sbErrs);

            // SCHEDA
            var behavior = App.ThisApp.HandleData.UIControlsState.GetBehavior(BehaviorIDs.VIS_STATO_ATTOPE_OPT);
            if (behavior == null)
            {
                // If no stored behavior exists, a new one is built with IsNew set and enabled by
                // default, then added to UIControlsState, so the page always has an object to bind
                // and a state to show.
                behavior = new Data.Behavior
                {
                    IsNew = true,
                    ID = BehaviorIDs.VIS_STATO_ATTOPE_OPT,
                    Tipo = BehaviorTypes.OPZIONE,
                    Descrizione = Properties.Resources.APPSTR_DESCR_VIS_STATO_ATTOPE_OPT,
                    Abilitato = true
                };

                App.ThisApp.HandleData.UIControlsState.Add(behavior);
            }

            this.DataContext = behavior;

            // Marks the buttons from the Abilitato flag of the behavior, whether it was loaded or
            // just created.
            SetSelectedOption(behavior.Abilitato);

            if (sbErrs.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(sbErrs.ToString(), MessageBoxButton.OK);
                sbErrs.Length = 0;
            }
        }

        private void BTN_ENABLE_VIS_Click(object sender, RoutedEventArgs e)
        {
            ElabScelta(true);
        }

        private void BTN_DISABLE_VIS_Click(object sender, RoutedEventArgs e)
        {
            ElabScelta(false);
        }

        private void PAGE_ABILITA_VIS_STATO_ATTOPE_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape does not navigate directly; it raises the back button's CmdBtnClickEvent,
                // so it takes the same route as pressing that button.
                BTN_BACK_TERMINALI.RaiseRoutedEvent(Windows.Controls.UserControls.OurCmdButton.CmdBtnClickEvent);
            }
        }

        private void SetSelectedOption(bool bEnabled)
        {
            // The button that matches the state gets Tag "1" and the other gets "0"; for example,
            // bEnabled false gives the enable button "0" and the disable button "1".
            if (bEnabled)
            {
                BTN_ENABLE_VIS.Tag = "1";
                BTN_DISABLE_VIS.Tag = "0";
            }
            else
            {
                BTN_ENABLE_VIS.Tag = "0";
                BTN_DISABLE_VIS.Tag = "1";
            }
        }

        private void ElabScelta(bool bEnable)
        {
            var strMsg = bEnable ? Properties.Resources.USRMSGTXT_CONF_VIS_STATO_ATTOPE_ON : Properties.Resources.USRMSGTXT_CONF_VIS_STATO_ATTOPE_OFF;
            // Answering No returns before any update, so stored data and button marks stay as they
            // were.
            if (App.ThisAppMainWnd.OurMessageBox(strMsg, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            var sbErrs = new StringBuilder();
            // On success, any text the update left in sbErrs is discarded and replaced by the
            // saved message plus the restart notice; only then are the buttons re-marked to the
            // new choice.
            if (App.ThisApp.HandleData.UpdateEnableVisStatoAttOpe4AllTF(bEnable, sbErrs))
            {
                sbErrs.Length = 0;
                sbErrs.Append(Properties.Resources.USRMSGTXT_MEM_SET_OK).AppendLine().Append(Properties.Resources.USRMSGTXT_RESTART_TF);
                App.ThisAppMainWnd.OurMessageBox(sbErrs.ToString(), MessageBoxButton.OK);
                SetSelectedOption(bEnable);
            }
            else
            {
                // If the update fails without writing a message, a generic failure text is used so
                // the user always sees a reply.
                if (sbErrs.Length == 0)
                {
                    sbErrs.Append(Properties.Resources.USRMSGTXT_MEM_SET_FAILED);
                }
                App.ThisAppMainWnd.OurMessageBox(sbErrs.ToString(), MessageBoxButton.OK);
            }
        }
    }
}
