/*
 * Lets the user pick a skin from a list box and apply it to every terminal after confirming. The
 * constructor fills the list with three skin entries and preselects the skin of the first
 * terminal. A mouse-up or Return on the list both go to ElabListBoxItem, which reads the selected
 * item's description, asks Yes/No, then calls UpdateSkinInUso4AllTF and reports either success
 * with a restart notice or the error text. Escape raises the back button's click event.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;
using Res = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// 
    /// This class sets the new skin for all terminals and asks to restart them.
    /// 
    /// </summary>
    public partial class PageSkin : Page
    {
        public PageSkin()
        {
            InitializeComponent();

            // The same skins as TFWnd; the one in use (on the first terminal) is shown selected.
            LB_SKINS.ItemsSource = new ItemBaseList(new string[] { Res.APPSTR_SKIN_DEFENTRYVALUE, Res.APPSTR_SKIN_SELROZO, Res.APPSTR_SKIN_BASIC }, Res.APPSTR_URIPACK_SKIN);
            // SelectedValue is matched against each item's ItemDescr, so a terminal's SkinName
            // shows as selected only if it equals one of these descriptions.
            LB_SKINS.SelectedValuePath = "ItemDescr";
            // Without this guard, indexing an empty terminal list would throw.
            if (App.ThisApp.HandleData.Terminali.Count > 0)
                LB_SKINS.SelectedValue = App.ThisApp.HandleData.Terminali[0].SkinName;
        }

        private void LB_SKINS_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ElabListBoxItem(e.OriginalSource);
        }

        private void LB_SKINS_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ElabListBoxItem(e.OriginalSource);
            }
        }

        private void PAGE_SKINS_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
            }
        }

        private void ElabListBoxItem(object VisualTreeObject)
        {
            String newSkin = null;

            if (LB_SKINS.SelectedItem == null)
            {
                return;
            }
            try
            {
                newSkin = ((TouchItemBase)LB_SKINS.SelectedItem).ItemDescr;
            }
            catch (InvalidCastException)
            {
                //Returned object is not TouchItemBase! (It should not happen!!)
                return;
            }

            if (newSkin == null || newSkin.Length == 0)
            {
                return;
            }
           
            // With the selection cleared, a later event does nothing until an item is selected
            // again, because of the null check above.
            LB_SKINS.UnselectAll();

            StringBuilder strbld = new StringBuilder();
            // The confirmation text is the resource message with its placeholder replaced by the
            // chosen skin name.
            strbld.Append(Res.USRMSGTXT_CONF_SKIN).Replace(Res.APPSTR_PLACEHOLDER_PARAM1, newSkin);

            if (App.ThisAppMainWnd.OurMessageBox(strbld.ToString(), MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            StringBuilder errmess = new StringBuilder();

            if (App.ThisApp.HandleData.UpdateSkinInUso4AllTF(newSkin, errmess))
            {
                // The builder is reused, so any text written during the update is cleared before
                // the success message is composed.
                errmess.Length = 0;
                errmess.Append(Res.USRMSGTXT_MEM_SET_OK).AppendLine().Append(Res.USRMSGTXT_RESTART_TF);
                App.ThisAppMainWnd.OurMessageBox(errmess.ToString(), MessageBoxButton.OK);
            }
            else
            {
                // A generic failure message is used when the update returned false without giving
                // a reason.
                if (errmess.Length == 0) { errmess.Append(Res.USRMSGTXT_MEM_SET_FAILED); }
                App.ThisAppMainWnd.OurMessageBox(errmess.ToString(), MessageBoxButton.OK);
            }
        }
    }
}
