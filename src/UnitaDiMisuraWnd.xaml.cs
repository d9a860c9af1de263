/*
 * Edits one unit-of-measure record in a dialog. The constructor takes the app's selected unit, or
 * creates and registers a new one, binds it as DataContext and listens for command-button clicks.
 * OK and OK-other push the text boxes into the object, require a non-empty description, save
 * through the app's data handler, add new units to the shared list on success and close with
 * DialogResult true. Loaded copies the owner's zoom, and Closed unblurs the owner and makes
 * departments checkable again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using DRAROTEC.Windows;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Touch.Resources.Properties;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for UnitaDiMisuraWnd.xaml
    /// </summary>
    public partial class UnitaDiMisuraWnd : BaseWindow
    {
        /// <summary>
        /// The record being edited; it is the same object held in App.ThisApp.UnitaDiMisuraSel, so
        /// edits show there too.
        /// </summary>
        UnitaDiMisura m_UNITA_DI_MISURA = null;

        public UnitaDiMisura UnitaDiMisura
        {
            get { return m_UNITA_DI_MISURA; }
            set { m_UNITA_DI_MISURA = value; }
        }

        /// <summary>
        /// True only when BTN_OK_ALTRA closed the dialog, for the caller to read after it returns.
        /// </summary>
        public bool IsOkAltraClicked { get; set; }
        public bool IsNuovaUniMis { get; set; }

        public UnitaDiMisuraWnd(bool bIsNuova) : base()
        {
            this.InitializeComponent();

            this.IsNuovaUniMis  = bIsNuova;

            IsOkAltraClicked = false;

            m_UNITA_DI_MISURA = App.ThisApp.UnitaDiMisuraSel;
            // With no selection, a fresh unit is created, flagged IsNew and stored back as the
            // selection so other code sees this same object.
            if (m_UNITA_DI_MISURA == null)
            {
                m_UNITA_DI_MISURA = new UnitaDiMisura(true);
                m_UNITA_DI_MISURA.IsNew = true;
                App.ThisApp.UnitaDiMisuraSel = m_UNITA_DI_MISURA;
            }

            // Only set when opened as new; an existing unit keeps its own deletable flag.
            if (this.IsNuovaUniMis)
            {
                m_UNITA_DI_MISURA.IsItemDeletable = true;
            }

            this.DataContext = m_UNITA_DI_MISURA;
            TBOX_DESCR.Focus();

            // The command buttons raise a routed CmdBtnClickEvent, so one window-level handler
            // serves all of them.
            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(this.OnCmdBtnClick));
        }

        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is OurCmdButton == false) return;

            OurCmdButton oSrc = e.OriginalSource as OurCmdButton;
            // Other buttons are left unhandled so their event keeps routing.
            if (oSrc.Name != "BTN_OK" && oSrc.Name != "BTN_ANNULLA" && oSrc.Name != "BTN_OK_ALTRA") return;
            e.Handled = true;

            // Cancel returns before any push or save, so the object keeps its earlier values, and
            // DialogResult is not set here.
            if (oSrc.Name == "BTN_ANNULLA") return;

            // if inputs are correct associate values to fields an exit
            System.Windows.Data.BindingExpression expression = TBOX_DESCR.GetBindingExpression(TextBox.TextProperty);
            if (expression != null)
            {
                // The bindings use an explicit update trigger, so typed text reaches the object
                // only through UpdateSource; the description is pushed and checked before the
                // other fields. The alert left in the box by an earlier press is not pushed.
                if (TBOX_DESCR.Text != DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA)
                    expression.UpdateSource();
                // If the description is still empty, the alert is shown and selected so the next
                // keystroke replaces it, and nothing is saved.
                if (m_UNITA_DI_MISURA.Descrizione.Length == 0)
                {
                    FocusManager.SetFocusedElement(this, TBOX_DESCR);
                    TBOX_DESCR.Text = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_USERINPUT_ALERT_SETDATA;
                    TBOX_DESCR.SelectAll();
                    return;
                }
            }

            expression = TBOX_ABBREVIAZIONE.GetBindingExpression(TextBox.TextProperty);
            if (expression != null)
            {
                expression.UpdateSource();
            }

            expression = TBOX_PREZZO_UNITARIO.GetBindingExpression(TextBox.TextProperty);
            if (expression != null)
            {
                expression.UpdateSource();
            }

            // Save may write its reason into ResultMessage; a failed save still reaches
            // DialogResult = true.
            bool bSaveOK = App.ThisApp.HandleData.Save(m_UNITA_DI_MISURA,this.ResultMessage);
            if (bSaveOK)
            {
                // Only new units are added, so saving an existing unit does not list it twice.
                if (this.IsNuovaUniMis)
                    App.ThisApp.HandleData.UnitaDiMisure.Add(m_UNITA_DI_MISURA);
            }
            else if (this.ResultMessage.Length == 0)
            {
                // Fallback text when Save failed without giving a reason.
                this.ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED);
            }

            IsOkAltraClicked = oSrc.Name == "BTN_OK_ALTRA" ? true : false;

            this.DialogResult = true;
        }

        private void UNITA_DI_MISURA_WINDOW_Closed(object sender, EventArgs e)
        {
            MainWnd OwnerWnd = null;

            if (this.Owner is MainWnd)
            {
                OwnerWnd = this.Owner as MainWnd;
                OwnerWnd.UnBlur(this.IsNuovaUniMis);
            }

            // Runs whatever the owner type is.
            App.ThisApp.HandleData.Reparti.SetItemsCheckable(true);
        }

        private void UNITA_DI_MISURA_WINDOW_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Owner is MainWnd)
            {
                MainWnd oOwnerWnd = this.Owner as MainWnd;
                // The dialog takes the main window's slider value so both are drawn at the same
                // scale; any other owner leaves the default.
                this.SLIDER_4SCALING.Value = oOwnerWnd.SLIDER_4SCALING.Value;
                this.LayoutTransform = new ScaleTransform(SLIDER_4SCALING.Value, SLIDER_4SCALING.Value);
            }
        }
    }
}
