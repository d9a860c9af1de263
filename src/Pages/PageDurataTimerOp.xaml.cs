/*
 * Sets how long an operator may stay inactive, in seconds, for every terminal at once. The slider
 * starts at the first terminal's value. A page-level handler catches clicks from the page's
 * command buttons and acts only on the OK button, which asks for confirmation, stores the value
 * through HandleData and reports the result. Escape raises the back button's click event instead.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DRAROTEC.Windows;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Touch.Resources.Properties;

namespace DRAROTEC.Touch.TouchFlowManager
{
   /// <summary>
   /// Interaction logic for pageduratatimerop.xaml
   /// </summary>
   public partial class PageDurataTimerOp : Page
   {
      public PageDurataTimerOp()
      {
         InitializeComponent();

         // The duration in use (on the first terminal) is shown.
         if (App.ThisApp.HandleData.Terminali.Count > 0)
            SLIDER_DURATA_TIMER.Value = App.ThisApp.HandleData.Terminali[0].DurataMaxInattivitaOperatoreInSecondi;
         SLIDER_DURATA_TIMER.Focus();

         // The handler is registered on the page, so the click event raised by any OurCmdButton
         // inside it reaches OnCmdBtnClick; buttons are told apart by their name.
         this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
      }

      private void OnCmdBtnClick(object sender, RoutedEventArgs e)
      {
         OurCmdButton objOurCmdButton;

         if ((e.OriginalSource is OurCmdButton) == false)
            return;

         objOurCmdButton = e.OriginalSource as OurCmdButton;

         if (objOurCmdButton.Name == "BTN_DURATA_TIMER_OK")
         {
            StringBuilder strMsgBuilder = new StringBuilder();

            // Tick snapping at frequency 1 from the whole minimum keeps the value whole, so the
            // prompt shows e.g. "30".
            strMsgBuilder.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_DURATA_TIMER).Replace(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, SLIDER_DURATA_TIMER.Value.ToString());

            if (App.ThisAppMainWnd.OurMessageBox(strMsgBuilder.ToString(), MessageBoxButton.YesNo) == MessageBoxResult.No)
               return;

            // Convert.ToInt16 rounds the double to the nearest whole number, so 30.0 becomes 30.
            // It throws OverflowException outside the short range.
            short shDurataTimer = System.Convert.ToInt16(SLIDER_DURATA_TIMER.Value);
            StringBuilder strMsgBuilder2 = new StringBuilder();

            if (App.ThisApp.HandleData.UpdateDurataTimerOp4AllTF(shDurataTimer, strMsgBuilder2))
            {
               // Success replaces any text from the update with the saved-and-restart message.
               // Failure shows the update's text, or the generic failure message if it wrote none.
               strMsgBuilder2.Length = 0;
               strMsgBuilder2.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_SET_OK).AppendLine().Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_RESTART_TF);
            }
            else
            {
               if (strMsgBuilder2.Length == 0)
                  strMsgBuilder2.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_SET_FAILED);
            }
            App.ThisAppMainWnd.OurMessageBox(strMsgBuilder2.ToString(), MessageBoxButton.OK);
         }
      }

      private void PAGE_DURATA_TIMER_KeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Escape)
            BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
      }
   }
}
