/*
 * Dialog for creating or editing a RisorsaI40 and its list of SensoreI40 sensors. The constructor
 * takes the resource from App.ThisApp.RisorsaI40Sel, or creates a new one and stores it there,
 * then loads its sensors and binds the form. Sensors are added or edited through a child
 * SensoreI40Wnd and removed directly from the list; each change recomputes HasSensoriI40. OK and
 * OK-and-another validate the fields, store the state, save through HandleData and close with
 * DialogResult true. Errors pile up in ResultMessage for the caller to read. On close the owning
 * MainWnd is unblurred.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

using DRAROTEC.Common.Sys;

using DRAROTEC.Windows;

using DRAROTEC.Touch.Resources.Properties;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;

using SYS_CONV = DRAROTEC.Common.Sys.Convert;
using DATA = DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for RisorsaI40Wnd.xaml
    /// </summary>
    public partial class RisorsaI40Wnd : BaseWindow
    {
        /// <summary>
        /// The resource being edited; it is the same object as App.ThisApp.RisorsaI40Sel.
        /// </summary>
        private RisorsaI40 m_RISORSA_I40 = null;
        private bool m_bHasSensoriI40 = false;
        /// <summary>
        /// A single effect is reused; setting Radius to 0 removes the blur without detaching the
        /// effect.
        /// </summary>
        BlurEffect m_blurEffect = new BlurEffect();

        public RisorsaI40Wnd(bool bIsNuova)
        {
            InitializeComponent();

            this.IsOkAltraClicked = false;
            this.IsNuovaRisorsa = bIsNuova;

            m_RISORSA_I40 = App.ThisApp.RisorsaI40Sel;
            if (m_RISORSA_I40 == null)
            {
                // No selection means a new resource is created, flagged IsNew and published as the
                // shared selection so other code sees the same instance.
                m_RISORSA_I40 = new RisorsaI40(true);
                m_RISORSA_I40.IsNew = true;
                App.ThisApp.RisorsaI40Sel = m_RISORSA_I40;
            }

            // A new resource skips the lookup; an existing one asks HandleData whether
            // sub-resources exist, and any error goes to ResultMessage.
            if (this.IsNuovaRisorsa)
            {
                this.HasSensoriI40 = false;
            }
            else
            {
                this.HasSensoriI40 = App.ThisApp.HandleData.ExistsSubRisorseIndustria40(m_RISORSA_I40, base.ResultMessage);
            }

            // The |= keeps any error already flagged; a failed load sets the flag and never clears
            // it.
            this.HasErrorsOnInit |= !App.ThisApp.HandleData.LoadSensoriPerRisorsaI40(m_RISORSA_I40, base.ResultMessage);

            this.LB_SENSORI_X_RISORSA.DataContext = m_RISORSA_I40.SensoriPerRisorsaI40;

            this.DataContext = m_RISORSA_I40;
            TBOX_DESCR.Focus();

            // Combo entries are built from the StatiRisorsaI40 names, so the current Stato can be
            // selected by matching its name against ItemDescr.
            ItemBaseList wStatiI40 = new ItemBaseList(Enum.GetNames(typeof(StatiRisorsaI40)), DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_URIPACK_CMDLNK_GENERICO);
            Binding wBinding = new Binding();
            wBinding.Source = wStatiI40;
            CB_STATI.SetBinding(ComboBox.ItemsSourceProperty, wBinding);
            // If the state's name matches no entry, the combo stays without a selection.
            SetCbStatiSelectedItem(m_RISORSA_I40.Stato.ToString());

            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
        }

        public bool HasSensoriI40
        {
            get
            {
                return m_bHasSensoriI40;
            }

            set
            {
                m_bHasSensoriI40 = value;
                OnPropertyChanged("HasSensoriI40");
            }
        }

        public bool IsOkAltraClicked { get; set; }
        public bool IsNuovaRisorsa { get; set; }

        private void SetCbStatiSelectedItem(string sStato)
        {
            foreach (TouchItemBase wItem in CB_STATI.Items)
            {
                if (wItem == null)
                    continue;

                if (wItem.ItemDescr == sStato)
                {
                    CB_STATI.SelectedItem = wItem;
                    break;
                }
            }
        }

        /// <summary>
        /// Blur(true) sets radius 30 and disables BRDR_MAIN so it cannot be used while a child
        /// dialog is open; Blur(false) sets radius 0 and re-enables it.
        /// </summary>
        private void Blur(bool bDoIt)
        {
            m_blurEffect.Radius = bDoIt ? 30 : 0;
            this.BRDR_MAIN.Effect = m_blurEffect;
            this.BRDR_MAIN.IsEnabled = !bDoIt;
        }

        /// <summary>
        /// Editing needs a selected sensor, adding does not. A confirmed new sensor gets this
        /// resource's Ris40Cod and is appended. An edited sensor is passed to the dialog and is not
        /// added again.
        /// </summary>
        private void DisplaySubRisorseI40Wnd(bool bIsNuova)
        {
            SensoreI40 wSensore = LB_SENSORI_X_RISORSA.SelectedItem as SensoreI40;
            if (wSensore == null && bIsNuova == false)
                return;

            SensoreI40Wnd wSubRisIndWnd = new SensoreI40Wnd(bIsNuova, (!bIsNuova) ? wSensore : null, true);
            wSubRisIndWnd.Owner = this;

            this.Blur(true);
            bool? bConfermato = wSubRisIndWnd.ShowDialog();
            this.Blur(false);

            // Operazioni in Uscita dalla SubRisorseIndustria40Wnd.
            if (bIsNuova && bConfermato == true)
            {
                wSubRisIndWnd.SensoreI40.Ris40Cod = m_RISORSA_I40.Ris40Cod;
                m_RISORSA_I40.SensoriPerRisorsaI40.Add(wSubRisIndWnd.SensoreI40);
            }

            // Recomputed on every path; for example, confirming the first sensor brings the count
            // to 1, which sets the flag to true.
            this.HasSensoriI40 = m_RISORSA_I40.SensoriPerRisorsaI40.Count > 0;
        }

        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is OurCmdButton))
                return;

            OurCmdButton wBtn = e.OriginalSource as OurCmdButton;
            // Any other button is left unhandled so its event keeps bubbling.
            if (wBtn.Name != "BTN_OK" &&
                wBtn.Name != "BTN_ANNULLA" &&
                wBtn.Name != "BTN_OK_ALTRA")
            {
                return;
            }

            e.Handled = true;
            // BTN_ANNULLA is marked handled and does nothing more here.
            if (wBtn.Name == "BTN_ANNULLA")
                return;

            System.Windows.Data.BindingExpression wBindExpr = TBOX_DESCR.GetBindingExpression(TextBox.TextProperty);
            if (wBindExpr != null)
            {
                // The alert left in the box by an earlier press is not pushed as the description.
                if (TBOX_DESCR.Text != DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA)
                    wBindExpr.UpdateSource();
                // An empty description aborts saving: the alert text is put in the box and
                // selected, so the next keystroke replaces it.
                if (m_RISORSA_I40.Descrizione.Length == 0)
                {
                    FocusManager.SetFocusedElement(this, TBOX_DESCR);
                    TBOX_DESCR.Text = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA;
                    TBOX_DESCR.SelectAll();
                    return;
                }
            }

            wBindExpr = TBOX_ID_ESTERNO.GetBindingExpression(TextBox.TextProperty);
            if (wBindExpr != null)
            {
                wBindExpr.UpdateSource();
                // A negative external id is rejected the same way as an empty description.
                if (m_RISORSA_I40.IdEsterno < 0)
                {
                    FocusManager.SetFocusedElement(this, TBOX_ID_ESTERNO);
                    TBOX_ID_ESTERNO.Text = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA;
                    TBOX_ID_ESTERNO.SelectAll();
                    return;
                }
            }

            try
            {
                // With no selected entry, sStatoId is null; Stato changes only when the conversion
                // returns a value. A cast failure is recorded in ResultMessage, and saving still
                // goes ahead.
                string sStatoId = (CB_STATI.SelectedItem as TouchItemBase)?.ItemDescr;
                object wStato = SYS_CONV.StringToEnum(typeof(StatiRisorsaI40), sStatoId);
                if (wStato != null)
                    m_RISORSA_I40.Stato = (StatiRisorsaI40)wStato;
            }
            catch (InvalidCastException ex)
            {
                base.ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED_DETT).Append(ex.Message);
            }

            // The token is pushed to the resource without any validation.
            wBindExpr = TBOX_TOKEN.GetBindingExpression(TextBox.TextProperty);
            if (wBindExpr != null)
            {
                wBindExpr.UpdateSource();
            }

            // Memorizzo la risorsa.
            bool bSaveDone = App.ThisApp.HandleData.Save(m_RISORSA_I40, base.ResultMessage);
            // A new resource joins HandleData.RisorseI40 only after a successful save.
            if (bSaveDone && this.IsNuovaRisorsa)
                App.ThisApp.HandleData.RisorseI40.Add(m_RISORSA_I40);

            // A generic failure text is added only when Save left no message of its own.
            if (!bSaveDone && base.ResultMessage.Length == 0)
                base.ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED);

            // DialogResult is set to true whether or not the save succeeded; the outcome is
            // carried in ResultMessage, and IsOkAltraClicked tells the caller which OK button was
            // pressed.
            this.IsOkAltraClicked = (wBtn.Name == "BTN_OK_ALTRA");
            this.DialogResult = true;
        }

        /// <summary>
        /// Unblurs the owner only when it is a MainWnd, passing IsNuovaRisorsa to it;
        /// SetItemsCheckable(true) on Reparti runs whatever the owner is.
        /// </summary>
        private void RISORSA_I40_WINDOW_Closed(object sender, EventArgs e)
        {
            MainWnd wMainWnd = null;

            if (base.Owner is MainWnd)
            {
                wMainWnd = base.Owner as MainWnd;
                wMainWnd.UnBlur(IsNuovaRisorsa);
            }

            App.ThisApp.HandleData.Reparti.SetItemsCheckable(true);
        }

        private void RISORSA_I40_WINDOW_Loaded(object sender, RoutedEventArgs e)
        {
            if (base.Owner is MainWnd)
            {
                MainWnd oMainWnd = base.Owner as MainWnd;
                // Copies the owner's zoom so the dialog matches the main window, scaling both axes
                // by the same factor.
                this.SLIDER_4SCALING.Value = oMainWnd.SLIDER_4SCALING.Value;

                this.LayoutTransform = new ScaleTransform(this.SLIDER_4SCALING.Value, this.SLIDER_4SCALING.Value);
            }
        }

        private void ADD_SENSORE_Click(object sender, RoutedEventArgs e)
        {
            DisplaySubRisorseI40Wnd(true);
        }

        private void UPD_SENSORE_Click(object sender, RoutedEventArgs e)
        {
            DisplaySubRisorseI40Wnd(false);
        }

        /// <summary>
        /// Removes the sensor first from the resource's collection and then from the list control,
        /// without asking for confirmation; with no selection nothing happens.
        /// </summary>
        private void DEL_SENSORE_Click(object sender, RoutedEventArgs e)
        {
            SensoreI40 wSensore = LB_SENSORI_X_RISORSA.SelectedItem as SensoreI40;
            if (wSensore == null)
                return;

            m_RISORSA_I40.SensoriPerRisorsaI40.Remove(wSensore);
            LB_SENSORI_X_RISORSA.RemoveSelectedItem();

            this.HasSensoriI40 = m_RISORSA_I40.SensoriPerRisorsaI40.Count > 0;
        }

        private void LB_SENSORI_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete takes the same path as the delete button, which also updates the buttons.
            if (e.Key == Key.Delete)
            {
                DEL_SENSORE_Click(sender, e);
            }
        }

        /// <summary>
        /// Double-click edits the selected sensor; with nothing selected DisplaySubRisorseI40Wnd
        /// returns at once.
        /// </summary>
        private void LB_SENSORI_X_RISORSA_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DisplaySubRisorseI40Wnd(false);
        }
    }
}
