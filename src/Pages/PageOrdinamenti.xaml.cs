/*
 * Lets the user choose one ordering entry and apply it to all terminals. The constructor loads the
 * entries into HandleData.OrdinamentiLav, binds the combo box to that collection, preselects the
 * first enabled entry and then shows any load messages. Confirming with BTN_ORDINAMENTO_OK clears
 * Abilitato on every entry, sets it on the selected one and calls UpdateOrderLav4AllTF. It then
 * shows either a success and restart notice or the error text. Escape is turned into a click on
 * the back button.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Touch.Data;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;
using DRAROTEC.Windows;



namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageOrdinamenti.xaml
    /// </summary>
    public partial class PageOrdinamenti : Page
    {
        public PageOrdinamenti()
        {
            InitializeComponent();

            StringBuilder strbMessages = new StringBuilder();
            // Load messages collect in strbMessages. They are shown only at the end of the
            // constructor, after the page has been set up.
            App.ThisApp.HandleData.LoadOrdinamentiLav(strbMessages);

            Binding myBinding = new Binding();

            // The binding source is the collection itself, so the combo lists the same Behavior
            // objects that OnCmdBtnClick later flags before the update is saved.
            myBinding.Source = App.ThisApp.HandleData.OrdinamentiLav;
            this.CB_ORDER_LAV_BY.SetBinding(ComboBox.ItemsSourceProperty, myBinding);

            this.CB_ORDER_LAV_BY.Focus();
            // Called after the ItemsSource binding is set, because it scans CB_ORDER_LAV_BY.Items.
            SetCbOrdLavSelectedItem();

            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(this.OnCmdBtnClick));

            if (strbMessages.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(strbMessages.ToString(), MessageBoxButton.OK);
                strbMessages.Length = 0;
            }
        }

        /// <summary>
        /// Selects the first Behavior whose Abilitato is true. If no entry is enabled, the current
        /// selection is left unchanged. Every item must be a Behavior, or the foreach cast throws.
        /// </summary>
        private void SetCbOrdLavSelectedItem()
        {
            foreach (Behavior item in this.CB_ORDER_LAV_BY.Items)
            {
                if (item.Abilitato)
                {
                    this.CB_ORDER_LAV_BY.SelectedItem = item;
                    return;
                }
            }
        }
        
        /// <summary>
        /// Handles command-button clicks that bubble up to the page. Only BTN_ORDINAMENTO_OK is
        /// acted on; clicks from other buttons are left unhandled.
        /// </summary>
        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            OurCmdButton clickedButton;

            if (!(e.OriginalSource is OurCmdButton)){
                return;
            }

            clickedButton = e.OriginalSource as OurCmdButton;

            switch (clickedButton.Name.ToString())
            {
                case "BTN_ORDINAMENTO_OK":
                    e.Handled = true;

                    Behavior ordLav;
                    StringBuilder strbMessages;

                    // Every entry is reset first so that exactly one ends up enabled. If nothing
                    // is selected, the method returns with all entries cleared and no update made.
                    foreach (Behavior item in this.CB_ORDER_LAV_BY.Items)
                    {
                        item.Abilitato = false;
                    }

                    ordLav = this.CB_ORDER_LAV_BY.SelectedItem as Behavior;

                    if (ordLav == null) {
                        return;
                    }

                    ordLav.Abilitato = true;
                    
                    strbMessages = new StringBuilder();
                    // On success, any text the update wrote is replaced by the success and restart
                    // messages. On failure, the update's own messages are shown, or a generic
                    // failure text if it wrote none.
                    if (App.ThisApp.HandleData.UpdateOrderLav4AllTF(strbMessages)) {

                        strbMessages.Length = 0;
                        strbMessages.Append(Resx.USRMSGTXT_MEM_SET_OK).AppendLine()
                                    .Append(Resx.USRMSGTXT_RESTART_TF);
                    }
                    else
                    {
                        if (strbMessages.Length == 0)
                        strbMessages.Append(Resx.USRMSGTXT_MEM_SET_FAILED);
                    }

                    App.ThisAppMainWnd.OurMessageBox(strbMessages.ToString(), MessageBoxButton.OK);

                    break;
            }
        }


        /// <summary>
        /// Escape raises CmdBtnClickEvent on BTN_BACK_TERMINALI, so it runs the same handling as a
        /// touch on that button.
        /// </summary>
        private void PAGE_ORDINAMENTI_KeyDown(object sender, KeyEventArgs e)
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
