/*
 * A WPF dialog for editing or creating an AttivitaOperai record, shared with the rest of the app
 * through App.ThisApp.MansioneSel. The constructor binds the base-activity combo and makes the
 * record the DataContext. Choosing a base activity shows its icon. An OK button copies the chosen
 * activity's code, description and image into the record, pushes the description text, saves
 * through HandleData, records which OK was used, and closes with DialogResult true.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace DRAROTEC.Touch.TouchFlowManager
{
    using DRAROTEC.Touch.Windows.Controls.UserControls;
    using DRAROTEC.Touch.Data;
    /// <summary>
    /// Interaction logic for MansioneWnd.xaml
    /// </summary>
    public partial class MansioneWnd : DRAROTEC.Windows.BaseWindow
    {
        #region Data Members
        private AttivitaOperai m_MANSIONE;
        #endregion        

        #region Constructors
        public MansioneWnd(bool bIsNuova)
        {
            InitializeComponent();

            IsOkAltraClicked = false;
            this.IsNuovaMansione = bIsNuova;

            // Reuses the globally selected record; when there is none, a new one is created and
            // stored back, so the caller sees the same object this dialog edits.
            m_MANSIONE = App.ThisApp.MansioneSel;
            if (m_MANSIONE == null)
            {
                m_MANSIONE = new AttivitaOperai();
                App.ThisApp.MansioneSel = m_MANSIONE;
            }

            Binding b = new Binding();
            b.Source = App.ThisApp.HandleData.AttivitaBaseList;
            CB_MANSIONE_BASE.SetBinding(ComboBox.ItemsSourceProperty, b);

            DataContext = m_MANSIONE;
            TBOX_DESCR.Focus();
            // Runs after ItemsSource is bound, so the combo's Items already hold the base
            // activities to match against.
            this.SetCbMansSelectedItem(m_MANSIONE.AttBaseDescr);

            OURMESSAGEBOX.SetMainLayoutContainer(MAIN_LAYOUT_CONTAINER);
            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
        }
        #endregion

        #region  Properties
        public bool IsOkAltraClicked
        {
            get;
            set;
        }

        public bool IsNuovaMansione
        {
            get;
            set;
        }
        #endregion

        #region functions
        /// <summary>
        /// Selects the first item whose description equals the given text; with no match the
        /// selection is left as it was.
        /// </summary>
        private void SetCbMansSelectedItem(string strAttBaseSelez)
        {
            for (int i = 0; i < CB_MANSIONE_BASE.Items.Count; i++)
            {
                CAttivitaBase AttBase = CB_MANSIONE_BASE.Items[i] as CAttivitaBase;
                if (AttBase.AttBaseDescr == strAttBaseSelez)
                {
                    CB_MANSIONE_BASE.SelectedItem = AttBase;
                    break;
                }                    
            }
        }

        private void SetMansIcon()
        {
            CAttivitaBase AttBaseSelez = CB_MANSIONE_BASE.SelectedItem as CAttivitaBase;
            // With no selection the previous icon stays shown.
            if (AttBaseSelez == null) return;
            // Non-byte-array image sources clear the icon; byte arrays become a 64-size thumbnail.
            IMG_MANS_ICON.Source = (AttBaseSelez.ItemImageSource is byte[] icona) ? DRAROTEC.Media.Imaging.ImageManager.GetThumbnail(icona, 64) : null;
        }
        
        #endregion

        #region Event Handlers
        private void MANSIONE_WINDOW_Loaded(object sender, RoutedEventArgs e)
        {
            // Copies the owner's scale factor so the dialog matches the main window's zoom,
            // applying it uniformly to both axes.
            if (this.Owner is MainWnd)
            {
                MainWnd main = this.Owner as MainWnd;
                this.SLIDER_4SCALING.Value = main.SLIDER_4SCALING.Value;
                this.LayoutTransform = new ScaleTransform(this.SLIDER_4SCALING.Value, this.SLIDER_4SCALING.Value);
            }
        }

        void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            // Only command-button clicks are of interest; other routed clicks pass through.
            if (!(e.OriginalSource is OurCmdButton)) return;
            OurCmdButton bnt = e.OriginalSource as OurCmdButton;
            //we handle Ok/Annulla.buttons only
            if ((bnt.Name != "BTN_OK") && (bnt.Name != "BTN_ANNULLA") && (bnt.Name != "BTN_OK_ALTRA")) return;
            e.Handled = true;
            // Annulla is marked handled but copies and saves nothing.
            if (bnt.Name == "BTN_ANNULLA") return;
            StringBuilder strMessage = new StringBuilder();

            //Preparo l'oggetto mansione
            CAttivitaBase AttSelez = CB_MANSIONE_BASE.SelectedItem as CAttivitaBase;
            if (AttSelez != null)
            {
                m_MANSIONE.AttBaseCod = AttSelez.AttBaseCod;
                m_MANSIONE.AttBaseDescr = AttSelez.AttBaseDescr;
                m_MANSIONE.ItemImageSource = AttSelez.ItemImageSource;
            }
            else
            {
                strMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_ERR_ATT_NON_SCELTA);
                OURMESSAGEBOX.Show(strMessage.ToString(), MessageBoxButton.OK);
                CB_MANSIONE_BASE.Focus();
                return;
            }
            
            //push the edited description into the data object
            System.Windows.Data.BindingExpression be;
            be = this.TBOX_DESCR.GetBindingExpression(TextBox.TextProperty);
            // Forces the bound description into m_MANSIONE now, so Save gets the latest typed text
            // even if the box never lost focus.
            if(be != null) be.UpdateSource();

            // A generic memory-failure text is added only when Save fails without writing its own
            // message.
            if(!App.ThisApp.HandleData.Save(m_MANSIONE, ResultMessage) && (ResultMessage.Length == 0))
                ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED);
            this.IsOkAltraClicked = false;
            // Lets the caller tell "OK and another" apart from plain OK after the dialog closes.
            if (bnt.Name == "BTN_OK_ALTRA") this.IsOkAltraClicked = true;

            this.DialogResult = true;
        }
        private void CB_MANSIONE_BASE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SetMansIcon();
        }
        #endregion
    }
}
