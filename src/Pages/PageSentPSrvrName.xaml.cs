/*
 * Lets the user view and change the SentPSrvrName server name for all terminals. The constructor
 * fills the text box from the first terminal, if any terminal exists. On BTN_SENTPSRVR_OK, the
 * entered name is put into a confirmation text. After Yes, UpdateSentPSrvrName4AllTF applies the
 * name and a result message is shown. Escape triggers the back button.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;
using DRAROTEC.Windows;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageSentPSrvrName.xaml
    /// </summary>
    public partial class PageSentPSrvrName : Page
    {
        public PageSentPSrvrName()
        {
            InitializeComponent();

            // The host in use (on the first terminal) is shown.
            if (App.ThisApp.HandleData.Terminali.Count > 0)
                this.TBOX_SRVRNAME.Text = App.ThisApp.HandleData.Terminali[0].SentPSrvrName;
            // With no terminals, the box starts empty and the user types the name from scratch.
            this.TBOX_SRVRNAME.Focus();

            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(this.OnCmdBtnClick));
        }
        
        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            OurCmdButton clickedButton;

            if (!(e.OriginalSource is OurCmdButton)){
                return;
            }

            clickedButton = e.OriginalSource as OurCmdButton;

            switch (clickedButton.Name)
            {
                case "BTN_SENTPSRVR_OK":

                    StringBuilder strConfNomeSentP = new StringBuilder();
                    // Replace puts the text box content in place of every occurrence of
                    // APPSTR_PLACEHOLDER_PARAM1 in the confirmation template. The name is used as
                    // typed; an empty value is not rejected here.
                    strConfNomeSentP.Append(Resx.USRMSGTXT_CONF_NOME_SENTPSRVR).Replace(Resx.APPSTR_PLACEHOLDER_PARAM1, this.TBOX_SRVRNAME.Text);

                    if (App.ThisAppMainWnd.OurMessageBox(strConfNomeSentP.ToString(), MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        return;
                    }

                    StringBuilder strbMessages;
                    strbMessages = new StringBuilder();

                    // On success, any text the update wrote is replaced by the success and restart
                    // messages. On failure, the update's own messages are shown, or a generic
                    // failure text if it wrote none.
                    if (App.ThisApp.HandleData.UpdateSentPSrvrName4AllTF(this.TBOX_SRVRNAME.Text, strbMessages))
                    {
                        strbMessages.Length = 0;
                        strbMessages.Append(Resx.USRMSGTXT_MEM_SET_OK).AppendLine()
                                    .Append(Resx.USRMSGTXT_RESTART_TF);

                        App.ThisAppMainWnd.OurMessageBox(strbMessages.ToString(), MessageBoxButton.OK);
                    }
                    else
                    {
                        if (strbMessages.Length == 0)
                            strbMessages.Append(Resx.USRMSGTXT_MEM_SET_FAILED);

                        App.ThisAppMainWnd.OurMessageBox(strbMessages.ToString(), MessageBoxButton.OK);
                    }

                    break;
            }
        }


        /// <summary>
        /// Escape raises CmdBtnClickEvent on BTN_BACK_TERMINALI, so it runs the same handling as a
        /// touch on that button.
        /// </summary>
        private void PAGE_SENTP_SRVRNAME_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:

                    BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);

                    break;
            }
        }
    }
}
