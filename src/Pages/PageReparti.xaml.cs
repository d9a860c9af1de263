/*
 * Lists the Reparto records from HandleData.Reparti, and lets the user open one for editing or
 * delete one. The constructor binds the list only when loading succeeds and returns items;
 * otherwise it shows any load messages. Return or a mouse click opens the selected record in a
 * modal RepartoWnd, which receives it through App.ThisApp.RepartoSel. Delete, or a button tagged
 * BTN_DEL_ITEM inside a row, goes through DeleteSelectedItem, which takes its target from
 * m_RepartoSel or else from the list selection. When the last record is removed and the current
 * differentiation is MultiReparto, it is switched to MonoReparto and saved.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageReparti.xaml
    /// </summary>
    public partial class PageReparti : Page
    {
        public PageReparti()
        {
            InitializeComponent();

            StringBuilder strbMessages = new StringBuilder();
            
            // DataContext is set only on a successful load with at least one record; with zero
            // records it stays unset. Messages are shown only when the load fails.
            if (App.ThisApp.HandleData.LoadReparti(strbMessages, true))
            {
                if (App.ThisApp.HandleData.Reparti.Count > 0)
                {
                    this.LB_REPARTI.DataContext = App.ThisApp.HandleData.Reparti;
                }
            }
            else
            {
                if (strbMessages.Length > 0)
                {
                    App.ThisAppMainWnd.OurMessageBox(strbMessages.ToString(), MessageBoxButton.OK);
                }
            }

            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(this.OnCmdBtnClick));
        }

        /// <summary>
        /// Selects the first non-null Reparto with IsDefault set. Null entries are skipped, and if
        /// no record is the default the selection is left as it is.
        /// </summary>
        private void SelectDefaultItem()
        {
            foreach (Reparto item in App.ThisApp.HandleData.Reparti)
            {
                if (item == null) { continue; }

                if (item.IsDefault)
                {
                    this.LB_REPARTI.SelectedItem = item;
                    return;
                }
            }
        }

        private void LB_REPARTI_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:

                    ModifySelectedItem();

                    break;
                
                case Key.Delete:

                    // m_RepartoSel is cleared so that DeleteSelectedItem uses the list's current
                    // selection, not a row left over from an earlier button delete.
                    this.m_RepartoSel = null;
                    DeleteSelectedItem();

                    break;
            }
        }

        private void LB_REPARTI_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ModifySelectedItem();
        }

        /// <summary>
        /// Record targeted by the next deletion. OnCmdBtnClick sets it from the clicked row; null
        /// means the list selection is used. It is reset after a successful delete.
        /// </summary>
        private Reparto m_RepartoSel;

        #region PAGE_REPARTI KeyDown

        private void PAGE_REPARTI_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:

                    BTN_BACK_REPARTI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);

                    break;
            }
        }
        #endregion

        #region OnCmdBtnClick
        /// <summary>
        /// Only clicks from buttons whose Tag equals "BTN_DEL_ITEM" are handled here. Untagged
        /// buttons and other tags pass through unhandled.
        /// </summary>
        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            OurCmdButton clickedButton;

            if (!(e.OriginalSource is OurCmdButton))
            {
                return;
            }

            clickedButton = e.OriginalSource as OurCmdButton;

            if (clickedButton.Tag == null)
            {
                return;
            }

            if (!clickedButton.Tag.Equals("BTN_DEL_ITEM"))
            {
                return;
            }

            e.Handled = true;

            // GetListBoxItem resolves the row that contains the clicked button, so that row's
            // record is deleted even when it is not the selected one.
            this.m_RepartoSel = (Reparto)LB_REPARTI.GetListBoxItem(e.OriginalSource);

            DeleteSelectedItem();
        }
        #endregion

        #region LB_REPARTI_Loaded
        private void LB_REPARTI_Loaded(object sender, RoutedEventArgs e)
        {
            SelectDefaultItem();
        }
        #endregion

        #region ModifySelectedItem

        private void ModifySelectedItem()
        {
            Reparto repSel = null;

            if (this.LB_REPARTI.SelectedItem == null)
            {
                return;
            }

            try
            {
                repSel = (Reparto)this.LB_REPARTI.SelectedItem;
            }
            catch (InvalidCastException)
            {
                return;
            }

            if (repSel == null)
            {
                return;
            }

            // The selection is cleared before the editor opens, and SelectDefaultItem restores the
            // default entry once it closes.
            LB_REPARTI.UnselectAll();
            
            // RepartoWnd reads the record from App.ThisApp.RepartoSel, so this must be set before
            // the window is constructed.
            App.ThisApp.RepartoSel = repSel;
            var winRepModifica = new RepartoWnd(false);

            // The dialog is shown only if its initialisation reported no errors, with the main
            // window blurred while it is open. The window's messages are shown whether or not it
            // was displayed.
            if (!winRepModifica.HasErrorsOnInit)
            {
                winRepModifica.Owner = App.ThisAppMainWnd;
                App.ThisAppMainWnd.Blur();
                winRepModifica.ShowDialog();
                App.ThisAppMainWnd.UnBlur(false);
            }

            if (winRepModifica.HasMessages)
            {
                App.ThisAppMainWnd.OurMessageBox(winRepModifica.Messages, MessageBoxButton.OK);
            }

            SelectDefaultItem();
        }
        #endregion

        #region DeleteSelectedItem

        private void DeleteSelectedItem()
        {
            StringBuilder strbMessages = new StringBuilder();

            if (this.m_RepartoSel == null)
            {
                try
                {
                    this.m_RepartoSel = (Reparto)LB_REPARTI.SelectedItem;
                }
                catch (InvalidCastException)
                {
                    return;
                }
            }

            if (this.m_RepartoSel == null)
            {
                return;
            }

            // The user confirms before any check is made. Answering No only returns focus to the
            // list.
            if (App.ThisAppMainWnd.OurMessageBox(Resx.USRMSGTXT_CONF_DEL, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                this.LB_REPARTI.Focus();
                return;
            }

            // CanDeleteReparto must approve the delete before DeleteReparto runs. If it refuses,
            // its messages are shown and nothing is removed.
            if (!App.ThisApp.HandleData.CanDeleteReparto(this.m_RepartoSel, strbMessages))
            {
                App.ThisAppMainWnd.OurMessageBox(strbMessages.ToString(), MessageBoxButton.OK);

                return;
            }

            if (App.ThisApp.HandleData.DeleteReparto(this.m_RepartoSel, strbMessages))
            {
                // On success the row is removed from the list and the target is cleared. If the
                // delete fails, m_RepartoSel keeps the record.
                this.LB_REPARTI.RemoveItem(this.m_RepartoSel);
           
                this.m_RepartoSel = null;

                // Once no records remain, the current differentiation is reloaded. If it is
                // MultiReparto, it is changed to MonoReparto, marked modified and saved, so the
                // stored setting no longer says MultiReparto with zero records.
                if (App.ThisApp.HandleData.Reparti.HasntItems)
                {
                    App.ThisApp.HandleData.LoadDifferenziazioneCorrente();

                    if (App.ThisApp.HandleData.DifferenziazioneCorrente != null)
                    {
                        if (App.ThisApp.HandleData.DifferenziazioneCorrente.ID == BehaviorIDs.MultiReparto)
                        {
                            App.ThisApp.HandleData.DifferenziazioneCorrente.ID = BehaviorIDs.MonoReparto;
                            App.ThisApp.HandleData.DifferenziazioneCorrente.IsModified = true;

                            App.ThisApp.HandleData.Save(App.ThisApp.HandleData.DifferenziazioneCorrente, strbMessages);
                        }
                    }
                }
            }

            // Messages from the delete and from the save are shown together at the end.
            if (strbMessages.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(strbMessages.ToString(), MessageBoxButton.OK);
            }
        }
        #endregion
    }
}
