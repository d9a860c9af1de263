using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Resources.Properties;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for SensoreI40Wnd.xaml
    /// </summary>
    public partial class SensoreI40Wnd : BaseWindow
    {
        SensoreI40 m_SENSORE_I40 = null;
        // Indica che la finestra non è su MainWnd, ma su un'altra finestra in 'stack' di DialogWnd
        bool m_IsSubDialogWnd;

        #region Contructor / Destructor
        /// <summary>
        /// Edits SENSI40_SEL in place. A fresh SensoreI40 is created only when bIsNuova is true and
        /// no sensor is passed. With bIsNuova false a sensor is expected, because the combo
        /// preselection reads its UmCod.
        /// </summary>
        public SensoreI40Wnd(bool bIsNuova, SensoreI40 SENSI40_SEL = null, bool bIsSubDialogWnd = true)
        {
            InitializeComponent();
            m_SENSORE_I40 = SENSI40_SEL;
            IsNuovoSensore = bIsNuova;

            if (IsNuovoSensore && SENSI40_SEL == null)
            {
                m_SENSORE_I40 = new SensoreI40(true);
                m_SENSORE_I40.IsNew = true;
            }
            else
            {
                // A new sensor gets no preselected unit, so the combo starts empty and its
                // watermark shows.
                SetCbUnitaDiMisuraSelectedItem();
            }


            IsSubDialogWnd = bIsSubDialogWnd;
            // This also applies when a sensor is passed in with bIsNuova true.
            if (IsNuovoSensore)
                m_SENSORE_I40.IsItemDeletable = true;

            DataContext = m_SENSORE_I40;
            TBOX_DESCR.Focus();

            // catturo l'evento della classe e non del singolo bottone.
            AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
        }

        #endregion

        #region Public Properties
        public SensoreI40 SensoreI40
        {
            get { return m_SENSORE_I40; }
            set { m_SENSORE_I40 = value; }
        }

        public bool IsNuovoSensore { get; set; }

        public bool IsSubDialogWnd
        {
            get { return m_IsSubDialogWnd; }
            set
            {
                m_IsSubDialogWnd = value;
                OnPropertyChanged("IsSubDialogWnd");
            }
        }

        #endregion Public Properties


        #region Click Bottone

        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            // senderCmd è il bottone
            // Usando evento custom poi nell'xaml non compare più il nome proprietario dell'attached (ad esempio 'u:' dei pulsanti TF)
            if (e.OriginalSource is OurCmdButton == false) return;
            OurCmdButton senderCmd = e.OriginalSource as OurCmdButton;
            // Handled is set before the name check. Any OurCmdButton click in this window
            // therefore stops bubbling here, not only BTN_CHIUDI.
            e.Handled = true;

            if (senderCmd.Name != "BTN_CHIUDI") return; //BTN_ANNULLA non esiste più


            //aggiornamento dei TextBox necesario perchè ho bindato UpdateSourceTrigger=PropertyChanged alla mainpage
            // ma la finestra è una dialog con quindi hanno un comportamento diverso e va data la conferma esplicita dell'aggiornamento.
            BindingExpression objBindingExpr = TBOX_DESCR.GetBindingExpression(TextBox.TextProperty);
            // The XAML binds these boxes with UpdateSourceTrigger=Explicit, so typed text reaches
            // the sensor only through UpdateSource. Fields are pushed one at a time in this order,
            // and an early return leaves the later fields unpushed.
            if (objBindingExpr != null)
            {
                // The alert left in the box by an earlier press is not pushed, so it is never taken
                // for a description.
                if (TBOX_DESCR.Text != DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA)
                    objBindingExpr.UpdateSource();
                // Only an empty string fails; whitespace passes.
                if (m_SENSORE_I40.Descrizione.Length == 0)
                {
                    FocusManager.SetFocusedElement(this, TBOX_DESCR);
                    // The alert goes into the box only, not the sensor. Selecting it lets the next
                    // keystroke replace it.
                    TBOX_DESCR.Text = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA;
                    TBOX_DESCR.SelectAll();
                    return;
                }
            }

            objBindingExpr = TBOX_ID_ESTERNO.GetBindingExpression(TextBox.TextProperty);
            if (objBindingExpr != null)
            {
                if (TBOX_ID_ESTERNO.Text != DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA)
                    objBindingExpr.UpdateSource();
                if (m_SENSORE_I40.IdEsterno.Length == 0)
                {
                    FocusManager.SetFocusedElement(this, TBOX_ID_ESTERNO);
                    TBOX_ID_ESTERNO.Text = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA;
                    TBOX_ID_ESTERNO.SelectAll();
                    return;
                }
            }

            // Stato is pushed but is not required.
            objBindingExpr = TBOX_STATO.GetBindingExpression(TextBox.TextProperty);
            if (objBindingExpr != null)
            {
                objBindingExpr.UpdateSource();
            }

            UnitaDiMisura myUnitaDiMisuraSel = CB_UNITA_MISURA.SelectedItem as UnitaDiMisura;
            if (myUnitaDiMisuraSel != null)
            {
                // UmCod is copied only here. The SelectionChanged handler is empty, so changing
                // the combo alone does not change the sensor.
                m_SENSORE_I40.UmCod = myUnitaDiMisuraSel.UmCod;
            }
            else
            {
                // With nothing selected, the watermark (visible while SelectedItem is null)
                // switches to the error brush and the dialog stays open.
                FocusManager.SetFocusedElement(this, CB_UNITA_MISURA);
                // Cambio colore per mark error
                TXTBLK_WATERMARK_CB_UNITA_MISURA.Foreground = (Brush)TXTBLK_WATERMARK_CB_UNITA_MISURA.TryFindResource("ERROR_TEXT_BRUSH");
                return;
            }

            bool bResult = true;

            if (!bResult && ResultMessage.Length == 0)
                ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED);

            // Nothing is saved here; the caller reads the edited sensor through SensoreI40.
            DialogResult = true;
        }

        /// <summary>
        /// se presente la unita' di misura corrente nella lista ne effettua il trigger nella combobox
        /// </summary>
        private void SetCbUnitaDiMisuraSelectedItem()
        {
            // The first matching unit wins and null entries are skipped. Both codes compare as
            // int?, so two nulls match. With no match the combo stays empty.
            foreach (UnitaDiMisura item in App.ThisApp.HandleData.UnitaDiMisure)
            {
                if (item == null) continue;
                if (item.UmCod == m_SENSORE_I40.UmCod) 
                {
                    CB_UNITA_MISURA.SelectedItem = item;
                    return;
                }
            }
        }

        #endregion


        #region Window Event Handling

        private void CB_UNITA_MISURA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void SENSORE_I40_WINDOW_Loaded(object sender, RoutedEventArgs e)
        {
            // Scaling is copied only from a MainWnd owner; under any other owner the hidden slider
            // keeps its XAML value of 1. Example: a main slider at 1.5 renders this window at
            // 150%.
            if (Owner is MainWnd)
            {
                MainWnd main = Owner as MainWnd;
                this.SLIDER_4SCALING.Value = main.SLIDER_4SCALING.Value;
                this.LayoutTransform = new ScaleTransform(SLIDER_4SCALING.Value, SLIDER_4SCALING.Value);
            }
        }

        #endregion // Window Event Handling

    } // SensoreI40Wnd
} // DRAROTEC.Touch.TouchFlowManager
