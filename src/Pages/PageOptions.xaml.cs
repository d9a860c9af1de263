/*
 * Edits the automatic-notice options. The constructor loads AvvisiAutomatismi, binds the list to
 * it, and only then shows any text the load wrote. One page-level handler for CmdBtnClickEvent
 * serves two buttons. BTN_SET_PREDEF copies an item's default text into its current text. BTN_OK
 * saves each modified item in list order, stops at the first failed save, and then leaves by
 * raising the back button's click event.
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
    public partial class PageOptions : Page
    {
        #region Constructors
        public PageOptions()
        {
            InitializeComponent();

            StringBuilder builder = new StringBuilder();

            // The load's outcome is not checked; the list is bound in any case.
            App.ThisApp.HandleData.LoadAvvisiAutomatismi(builder);
            LB_OPTIONS.DataContext = App.ThisApp.HandleData.AvvisiAutomatismi;

            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));

            if (builder.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(builder.ToString(), MessageBoxButton.OK);
                builder.Length = 0;
            }
        }
        #endregion

        #region Events handlers
        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is OurCmdButton))
                return;

            OurCmdButton btn = e.OriginalSource as OurCmdButton;

            // After the default text is restored, execution falls through to the name check, which
            // returns unless this same button is named BTN_OK.
            if (btn.Tag != null && btn.Tag.Equals("BTN_SET_PREDEF"))
            {
                e.Handled = true;

                Behavior item = LB_OPTIONS.GetListBoxItem(e.OriginalSource) as Behavior;
                if (item == null)
                    return;

                item.TestoDelMessaggio = item.TestoPredefinitoDelMessaggio;
            }

            if (btn.Name != "BTN_OK")
                return;

            e.Handled = true;

            StringBuilder messages = new StringBuilder();
            Boolean res = true;
            Boolean values_changed = false;
            Boolean showed_messagge = false;

            // The warning about changed text appears at most once per press, for the first
            // modified item whose text differs from its default. That item is still saved
            // afterwards.
            foreach (Behavior item in LB_OPTIONS.Items)
            {
                if (!showed_messagge && 
                    item.IsModified &&
                    item.TestoDelMessaggio != item.TestoPredefinitoDelMessaggio)
                {
                    showed_messagge = true;
                    App.ThisAppMainWnd.OurMessageBox(Properties.Resources.USRMSGTXT_AVV_MSGTXT_CHANGED, MessageBoxButton.OK);
                }

                if (item.IsModified)
                {
                    values_changed = true;
                    res = App.ThisApp.HandleData.Save(item, messages);
                    // The first failed save stops the loop, so later modified items are not saved.
                    if (!res)
                        break;
                }
            }

            // A failed save is shown with its own text, or a generic one when it wrote none.
            if (values_changed && !res)
            {
                if (messages.Length == 0)
                    messages.Append(Properties.Resources.USRMSGTXT_MEM_FAILED);
                App.ThisAppMainWnd.OurMessageBox(messages.ToString(), MessageBoxButton.OK);
            }

            // Raised on success, on failure after the error message, and also when nothing
            // changed.
            BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
        }

        private void PAGE_OPTIONS_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape leaves without saving anything.
            if (e.Key == Key.Escape)
                BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
        }
        #endregion
    }
}
