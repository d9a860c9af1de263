/*
 * Lets the operator switch the operator timer on or off for every terminal at once. The
 * constructor offers the two items and preselects the first terminal's current state. A tap or
 * Return on the list runs ElabListBoxItem, which asks for confirmation, saves the choice through
 * HandleData and reports the outcome in a message box. Escape leaves the page by raising the back
 * button's click event.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DRAROTEC.Windows;

using DRAROTEC.Data;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Touch.Resources.Properties;

namespace DRAROTEC.Touch.TouchFlowManager
{
   /// <summary>
   /// Interaction logic for pageabilitatimerop.xaml
   /// </summary>
   public partial class PageAbilitaTimerOp : Page
   {
      public PageAbilitaTimerOp()
      {
         InitializeComponent();
         // On and off; the state in use (on the first terminal) is shown selected.
         LB_TIMER.ItemsSource = new ItemBaseList(ItemOnOffTypes.ItemTimerOn, ItemOnOffTypes.ItemTimerOff);
         // With no terminals loaded nothing is preselected, so the operator must pick an item
         // before anything happens.
         if (App.ThisApp.HandleData.Terminali.Count > 0)
            LB_TIMER.SelectedIndex = App.ThisApp.HandleData.Terminali[0].TimerOperazioniAbilitato ? 0 : 1;
         LB_TIMER.Focus();
      }
      private void LB_TIMER_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         ElabListBoxItem();
      }

      private void LB_TIMER_KeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Return)
            ElabListBoxItem();
      }

      private void PAGE_ABILITA_TIMER_KeyDown(object sender, KeyEventArgs e)
      {
         if(e.Key == Key.Escape)
            BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
      }

      private void ElabListBoxItem()
      {
         TouchItemBase ItemSel = null;

         if (LB_TIMER.SelectedItem == null)
            return;

         try
         {
            // The cast fails only if the list holds something other than a TouchItemBase, and the
            // tap is then ignored.
            ItemSel = (TouchItemBase)LB_TIMER.SelectedItem;
         }
         catch (InvalidCastException)
         {
            return;
         }

         if (ItemSel == null)
            return;

         // The selection is cleared before the prompt, so a No answer also leaves no item
         // highlighted.
         LB_TIMER.UnselectAll();

         bool bOn = ItemSel.OnOffType == ItemOnOffTypes.ItemTimerOn;

         string strMsgTxt = bOn ? DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_TIMER_ON : DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_TIMER_OFF;

         if (App.ThisAppMainWnd.OurMessageBox(strMsgTxt, MessageBoxButton.YesNo) == MessageBoxResult.No)
            return;

         StringBuilder strMsgBuilder = new StringBuilder();

         // On success any text the update wrote is discarded and replaced by the saved-and-restart
         // message. On failure that text is shown, or a generic failure message if the update
         // wrote none.
         if (App.ThisApp.HandleData.UpdateEnableTimerOp4AllTF(bOn, strMsgBuilder))
         {
            strMsgBuilder.Length = 0;
            strMsgBuilder.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_SET_OK).AppendLine().Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_RESTART_TF);
            App.ThisAppMainWnd.OurMessageBox(strMsgBuilder.ToString(), MessageBoxButton.OK);
         }
         else
         {
            if (strMsgBuilder.Length == 0)
               strMsgBuilder.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_SET_FAILED);
            App.ThisAppMainWnd.OurMessageBox(strMsgBuilder.ToString(), MessageBoxButton.OK);
         }
      }
   }
}
