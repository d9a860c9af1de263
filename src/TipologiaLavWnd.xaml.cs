using System;
using System.Linq;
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
    /// Interaction logic for TipologiaLavWnd.xaml
    /// </summary>
    public partial class TipologiaLavWnd : BaseWindow
    {
        TipologiaLav m_TIPOLAV = null;

        #region Contructor / Destructor

        /// <summary>
        /// Edits App.ThisApp.TipoLavSel in place. When none is selected, a new TipologiaLav is
        /// created and stored there, so the shared selection is set even if the dialog never saves.
        /// </summary>
        public TipologiaLavWnd(bool bIsNuova)
        {
            InitializeComponent();

            IsOkAltraClicked = false;
            IsNuovaTipologiaLav = bIsNuova;

            m_TIPOLAV = App.ThisApp.TipoLavSel;
            if (m_TIPOLAV == null)
            {
                m_TIPOLAV = new TipologiaLav(true);
                App.ThisApp.TipoLavSel = m_TIPOLAV;
            }

            // A new type is deletable and counts as having no work in progress, without asking
            // HandleData.
            if (IsNuovaTipologiaLav)
            {
                m_TIPOLAV.IsItemDeletable = true;
                HasPraticaStatoLavInCorso = false;
            }
            else
                HasPraticaStatoLavInCorso = App.ThisApp.HandleData.ExistPraticaStatoLavInCorsoPerTipologiaLav(m_TIPOLAV, ResultMessage);

            // The |= keeps an error already flagged before this load.
            HasErrorsOnInit |= !(App.ThisApp.HandleData.LoadRepartiPerTipologia(m_TIPOLAV, ResultMessage));
            LB_REPARTI_X_TIPOLAV.DataContext = m_TIPOLAV.RepartiPerTipologiaLav; // non è un binding ma per prendere dati
            // Reparti stays non-checkable while this window is open. The Closed handler sets it
            // back to true, so the two calls must stay paired.
            App.ThisApp.HandleData.Reparti.SetItemsCheckable(false); // reset
            LB_REPARTI.DataContext = App.ThisApp.HandleData.Reparti;

            DataContext = m_TIPOLAV;
            TBOX_DESCR.Focus();

            // catturo l'evento della classe e non del singolo bottone.
            AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
        }

        #endregion

        #region Public Properties

        public bool HasPraticaStatoLavInCorso { get; set; }

        public bool IsOkAltraClicked { get; set; }

        /// <summary>
        /// Se true, crea una nuova tipologia di lavorazione
        /// </summary>
        public bool IsNuovaTipologiaLav { get; set; }

        #endregion Public Properties



        #region Button events

        void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            // senderCmd è il bottone
            // Usando evento custom poi nell'xaml non compare più il nome proprietario dell'attached (ad esempio 'u:' dei pulsanti TF)
            if (e.OriginalSource is OurCmdButton == false)
                return;

            OurCmdButton senderCmd = e.OriginalSource as OurCmdButton;
            // Only these three buttons are handled. Clicks from any other OurCmdButton keep
            // bubbling with Handled false.
            if (senderCmd.Name != "BTN_OK" && senderCmd.Name != "BTN_ANNULLA" && senderCmd.Name != "BTN_OK_ALTRA") return;
            e.Handled = true;

            // Cancel returns before any binding is pushed or anything is saved, and DialogResult
            // is not set here.
            if (senderCmd.Name == "BTN_ANNULLA") return;

            //aggiornamento dei TextBox necesario perchè ho bindato UpdateSourceTrigger=PropertyChanged alla mainpage
            //ma la finestra è una dialog con quindi hanno un comportamento diverso e va data la conferma esplicita dell'aggiornamento.
            BindingExpression objBindingExpr = TBOX_DESCR.GetBindingExpression(TextBox.TextProperty);
            // The XAML binds the description and the default flag with
            // UpdateSourceTrigger=Explicit. They reach the model only through these UpdateSource
            // calls, which must run before Save.
            if (objBindingExpr != null)
            {
                // The alert left in the box by an earlier press is not pushed.
                if (TBOX_DESCR.Text != DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA)
                    objBindingExpr.UpdateSource();
                // Only an empty string fails. The alert is written to the box only, not the model.
                if (m_TIPOLAV.Descrizione.Length == 0)
                {
                    FocusManager.SetFocusedElement(this, TBOX_DESCR);
                    TBOX_DESCR.Text = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA;
                    TBOX_DESCR.SelectAll();
                    return;
                }
            }


            objBindingExpr = CHK_DEFAULT.GetBindingExpression(CheckBox.IsCheckedProperty);
            if (objBindingExpr != null)
            {
                objBindingExpr.UpdateSource();
            }

            // SALVATAGGIO
            // in ogni caso si salva la nuova tipologia lavorazione cosi? se si tenta di salvare lavorazione su pratica non lo puo' fare...
            // oppure potrebbe salvare tipologia lav senza reparti... inutile (e' gia' protetto solono dal tasto ok attivo)
            bool bResult = App.ThisApp.HandleData.Save(m_TIPOLAV, ResultMessage);

            if (bResult)
            {
                // ogni volta che ho un salvataggio definitivo aggiungo alla tipologia esistente
                if (IsNuovaTipologiaLav)
                {
                    // la richiamo dalla window mainpage dopo chiusura
                    App.ThisApp.HandleData.TipologieLav.Add(m_TIPOLAV);
                }

                // N.B: questo comando è necessario almeno per refreschare la UI 
                if (m_TIPOLAV.IsDefault)
                    App.ThisApp.HandleData.TipologieLav.ResetDefault(m_TIPOLAV.TipoLavCod);
            }


            if (bResult)
            {
                // Informa di riavviare dopo cambio della tipologia lavorazione
                ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_RESTART_TF);
            }
            else if (ResultMessage.Length == 0)
                ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED);

            // Tells the caller that BTN_OK_ALTRA, not BTN_OK, closed the dialog.
            IsOkAltraClicked = (senderCmd.Name == "BTN_OK_ALTRA");
            // The dialog closes with true whether or not the save succeeded. ResultMessage carries
            // either the restart notice or the failure text.
            DialogResult = true;
        }

        #endregion // Button Events



        #region Window Event Handling

        private void TIPOLAV_WINDOW_Closed(object sender, EventArgs e)
        {
            MainWnd owner = null;
            // UnBlur gets the new-type flag only when the owner is MainWnd; Reparti checkability
            // is restored under any owner.
            if (Owner is MainWnd)
            {
                owner = Owner as MainWnd;
                owner.UnBlur(IsNuovaTipologiaLav);
            }
            App.ThisApp.HandleData.Reparti.SetItemsCheckable(true); // reset
        }


        private void TIPOLAV_WINDOW_Loaded(object sender, RoutedEventArgs e)
        {
            // Scaling is copied only from a MainWnd owner; other owners keep the slider's XAML
            // scale of 1.
            if (Owner is MainWnd)
            {
                MainWnd main = Owner as MainWnd;
                this.SLIDER_4SCALING.Value = main.SLIDER_4SCALING.Value;
                this.LayoutTransform = new ScaleTransform(SLIDER_4SCALING.Value, SLIDER_4SCALING.Value);
            }
        }

        #endregion // Window Event Handling

        private void LB_REPARTI_X_TIPOLAV_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                this.LB_REPARTI_X_TIPOLAV.RemoveSelectedItem();
            }
        }

        /// <summary>
        /// A department is dragged from the available ones (LB_REPARTI) into those of the work type, or within
        /// these to change its place in the sequence.
        /// </summary>
        private void LB_REPARTI_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            if (e.LeftButton == MouseButtonState.Pressed && lb.SelectedItem is Reparto)
                DragDrop.DoDragDrop(lb, lb.SelectedItem, DragDropEffects.Move);
        }

        private void LB_REPARTI_X_TIPOLAV_Drop(object sender, DragEventArgs e)
        {
            Reparto reparto = e.Data.GetData(typeof(Reparto)) as Reparto;
            if (reparto == null)
                return;
            // The department over which it is dropped gives the place; elsewhere it goes last.
            FrameworkElement target = e.OriginalSource as FrameworkElement;
            Reparto over = target == null ? null : target.DataContext as Reparto;
            Reparti reparti = m_TIPOLAV.RepartiPerTipologiaLav;
            Reparto present = reparti.FirstOrDefault(r => r.RepCod == reparto.RepCod);
            if (present != null && present == over)
                return;
            if (present != null)
                reparti.Remove(present);
            int index = over == null ? -1 : reparti.IndexOf(over);
            reparti.Insert(index < 0 ? reparti.Count : index, present ?? reparto);
        }

        /// <summary>
        /// Each drag hint plays once per window. The flag is cleared on the first tooltip and never
        /// reset, while ToolTipClosing only hides the images.
        /// </summary>
        private bool m_bDoFadeOnLbRepartiToolTipOpening = true;
        private void LB_REPARTI_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (m_bDoFadeOnLbRepartiToolTipOpening == true)
            {
                m_bDoFadeOnLbRepartiToolTipOpening = false;
                IMG_DRAG_LEFT.Visibility = Visibility.Visible; // Sostituisce l'animazione sulla Opacity
                try
                {
                    // ANIM_FADENREVERSE fades Opacity from 1 to 0.2 in 0.5 s, reverses, and
                    // repeats twice: 2 × (0.5 + 0.5) = 2 s per target. A missing resource goes
                    // into ResultMessage instead of being thrown.
                    Storyboard myAnim = (Storyboard)this.FindResource("ANIM_FADENREVERSE");
                    myAnim.Begin(this.LB_REPARTI_X_TIPOLAV);
                    myAnim.Begin(this.IMG_DRAG_LEFT);
                }
                catch (ResourceReferenceKeyNotFoundException exc)
                {
                    ResultMessage.Append(exc.Message);
                }
            }
        }

        private bool m_bDoFadeOnLbRepartiPerTipolavToolTipOpening = true;
        private void LB_REPARTI_X_TIPOLAV_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (m_bDoFadeOnLbRepartiPerTipolavToolTipOpening == true)
            {
                m_bDoFadeOnLbRepartiPerTipolavToolTipOpening = false;
                IMG_DRAG_RIGHT.Visibility = Visibility.Visible; // Sostituisce l'animazione sulla Opacity su linkedit pratica
                IMG_DRAG_UP_DN.Visibility = Visibility.Visible;

                try
                {
                    // This is the same storyboard and timing as the left hint, run on both
                    // right-side images.
                    Storyboard myAnim = (Storyboard)this.FindResource("ANIM_FADENREVERSE");
                    myAnim.Begin(this.IMG_DRAG_UP_DN);
                    myAnim.Begin(this.IMG_DRAG_RIGHT);
                }
                catch (ResourceReferenceKeyNotFoundException exc)
                {
                    ResultMessage.Append(exc.Message);
                }
            }
        }


        private void LB_REPARTI_X_TIPOLAV_ToolTipClosing(object sender, ToolTipEventArgs e)
        {
            this.IMG_DRAG_RIGHT.Visibility = Visibility.Hidden;

            this.IMG_DRAG_UP_DN.Visibility = Visibility.Hidden;
        }

        private void LB_REPARTI_ToolTipClosing(object sender, ToolTipEventArgs e)
        {
            this.IMG_DRAG_LEFT.Visibility = Visibility.Hidden;
        }


    } // TipologiaLavWnd
} // DRAROTEC.Touch.TouchFlowManager
