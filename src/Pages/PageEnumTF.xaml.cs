/*
 * Lists the terminals and opens a modal window for the one picked. The constructor loads the
 * terminals; on failure it shows any text the load wrote and leaves the list unbound. It then
 * compares the first terminal's database catalog with the one the database handler is using. When
 * they differ, one operating mode switches the handler to the terminal's connection string with
 * Windows login, and the other tells the user about the mismatch. Picking an item stores it in
 * App.ThisApp.TerminaleSel and then shows TFWnd, with the main window blurred.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;
using Properties = DRAROTEC.Touch.Resources.Properties;

namespace DRAROTEC.Touch.TouchFlowManager
{
    public partial class PageEnumTF: Page
    {
        #region Constructors
        public PageEnumTF()
        {

            InitializeComponent();

            StringBuilder builder = new StringBuilder();

            // A false result ends the constructor here, so the list gets no DataContext and stays
            // empty.
            if (!App.ThisApp.HandleData.LoadTerminali(0, builder))
            {
                if (builder.Length > 0)
                    App.ThisAppMainWnd.OurMessageBox(builder.ToString(), MessageBoxButton.OK);
                return;
            }

            if (App.ThisApp.HandleData.Terminali.Count > 0)
            {
                LB_TF.DataContext = App.ThisApp.HandleData.Terminali;
                // An empty catalog name on the first terminal skips the comparison entirely.
                if (App.ThisApp.HandleData.Terminali[0].OltreDbConnStr.InitialCatalog.Length > 0 &&
                    App.ThisApp.HandleData.Terminali[0].OltreDbConnStr.InitialCatalog != App.ThisApp.HandleDb.GetOltreDbName())
                {
                    if (App.ThisApp.IsModalitaOperativaTFM5Stelle)
                        App.ThisApp.HandleDb.SetOltreDbConnString(App.ThisApp.HandleData.Terminali[0].OltreDbConnStr.ToString(), DbLogIn.WindowsLogIn);

                    if (App.ThisApp.IsModalitaOperativaTFManager)
                    {
                        // The builder is reused: it is cleared, then the resource text is loaded
                        // and its two placeholders are filled. The first takes the terminal's
                        // catalog and the second takes the handler's name at this point.
                        builder.Length = 0;
                        builder.Append(Properties.Resources.USRMSGTXT_REDO_UPD_DBSEL);
                        builder.Replace(Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, App.ThisApp.HandleData.Terminali[0].OltreDbConnStr.InitialCatalog);
                        builder.Replace(Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, App.ThisApp.HandleDb.GetOltreDbName());
                        App.ThisAppMainWnd.OurMessageBox(builder.ToString(), MessageBoxButton.OK);
                    }
                }
            }
        }
        #endregion

        #region Events handlers
        private void LB_TF_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ElabListBoxItem();
        }

        private void LB_TF_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ElabListBoxItem();
        }

        private void PAGE_ENUM_TF_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                BTN_BACK_TF.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
        }
        #endregion

        #region Private methods
        private void ElabListBoxItem()
        {
            Terminale SELECTED_UNIT = null;

            if (LB_TF.SelectedItem == null)
                return;

            try
            {
                SELECTED_UNIT = (Terminale)LB_TF.SelectedItem;
            }
            catch (InvalidCastException)
            {
                return;
            }

            if (SELECTED_UNIT == null)
                return;

            LB_TF.UnselectAll();

            // The selection is already stored by the time TFWnd is constructed.
            App.ThisApp.TerminaleSel = SELECTED_UNIT;

            TFWnd tf_wnd = new TFWnd();

            // A window whose initialisation reported errors is never shown, but its messages are
            // still reported below.
            if (!tf_wnd.HasErrorsOnInit)
            {
                tf_wnd.Owner = App.ThisAppMainWnd;
                // ShowDialog blocks until the window closes, so the main window stays blurred for
                // exactly as long as the dialog is open.
                App.ThisAppMainWnd.Blur();
                tf_wnd.ShowDialog();
                App.ThisAppMainWnd.UnBlur(false);
            }

            if (tf_wnd.HasMessages)
                App.ThisAppMainWnd.OurMessageBox(tf_wnd.Messages, MessageBoxButton.OK);
        }
        #endregion
    }
}
