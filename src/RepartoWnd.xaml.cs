/*
 * Edits a department (Reparto), new or existing, together with its links to terminals and to the
 * tasks each operator has in it. The constructor takes the department from App.ThisApp.RepartoSel,
 * loads its stored links when it is not new, and binds it as DataContext. Changing the selection
 * in LB_OPERAI stores the previous operator's task choices and refills LB_MANSIONI. OnCmdBtnClick
 * validates the description, then saves the department, the operator-task links and the terminal
 * links in that order, each step only after the one before succeeded, and ends by setting
 * DialogResult.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Data.Utility;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Window for edit/show/delete reparto
    /// </summary>
    public partial class RepartoWnd : BaseWindow
    {
        #region PUBLIC_METHODS

        ///<summary>
        ///constructor
        ///</summary>
        public RepartoWnd(bool bIsNuovo)
            : base()
        {
            InitializeComponent();

            this.IsOkAltraClicked = false;
            this.IsNuovoReparto = bIsNuovo;

            // Records whether no department existed when the window opened, so a successful save
            // can append the differentiation alert at the end of OnCmdBtnClick.
            if (App.ThisApp.HandleData.Reparti.Count == 0)
            {
                m_bRepartiWasEmpty = true;
            }

            // correspondences sync management
            m_iPrevSelectedIndex = -1;
            // The department shared through App.ThisApp.RepartoSel is edited in place; when none
            // is selected a new Reparto is created and stored back there.
            m_REPARTO = App.ThisApp.RepartoSel;

            if (m_REPARTO == null)
            {
                m_REPARTO = new Reparto(true);
                App.ThisApp.RepartoSel = m_REPARTO;
            }

            if (!IsNuovoReparto)
            {
                // Each load result is OR-ed into HasErrorsOnInit with the non-short-circuit |, so
                // the second load still runs after the first fails, and one failure is enough to
                // close the window below.
                this.HasErrorsOnInit = this.HasErrorsOnInit |
                                    !App.ThisApp.HandleData.LoadCorrispondenze(m_REPARTO.TerminaliPerReparto,
                                                                               CorrAssociazioneTypes.REPARTI_TERMINALI,
                                                                               m_REPARTO.RepCod.ToString(), "", "",
                                                                               base.ResultMessage);

                this.HasErrorsOnInit = this.HasErrorsOnInit |
                                    !App.ThisApp.HandleData.LoadCorrispondenzeOperai(CorrAssociazioneTypes.OP_MANSIONI_X_REPARTO,
                                                                                     m_REPARTO.RepCod.ToString(), 
                                                                                     base.ResultMessage);
            }
            else
            {
                // A new department has nothing to load, so operator link flags are reset with
                // false instead.
                App.ThisApp.HandleData.OperaiList.SetHaCorrispondenzeStatus(false);
            }

            // Terminali
            App.ThisApp.HandleData.Terminali.SetHaCorrispondenzeStatus(m_REPARTO);
            App.ThisApp.HandleData.AttivitaOperaiList.SetHaCorrispondenzeStatus(null);

            // data refresh
            this.DataContext = m_REPARTO;
            // Operators are listed in the order given by their link status; when the list is not
            // empty, selecting index 0 raises LB_OPERAI_SelectionChanged, which fills LB_MANSIONI
            // for the first operator.
            LB_OPERAI.ItemsSource = App.ThisApp.HandleData.GetOperaiOrderedByCorrStatus();
            LB_OPERAI.SelectedIndex = 0;

            // Routed CmdBtnClickEvent from any OurCmdButton inside the window reaches
            // OnCmdBtnClick.
            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));

            if (this.HasErrorsOnInit)
            {
                // On load errors the window closes at once; the reasons are left in ResultMessage.
                this.Close();
            }
        }

        #endregion PUBLIC_METHODS

        #region PUBLIC_PROPS

        /// <summary>
        /// Set at the end of OnCmdBtnClick, true only when BTN_OK_ALTRA confirmed the window.
        /// </summary>
        public bool IsOkAltraClicked
        {
            get;
            set;
        }

        /// <summary>
        /// Decides whether links are loaded in the constructor and whether a save adds the
        /// department to Reparti, and is passed to MainWnd.UnBlur on close.
        /// </summary>
        public bool IsNuovoReparto
        {
            get;
            set;
        }

        #endregion PUBLIC_PROPS

        #region PRIVATE_METHODS

        /// <summary>
        /// Copies the task state from AttivitaOperaiList into OPERAIO's links for this department
        /// code. A null operator is ignored.
        /// </summary>
        private void MemCorrStatus(ref Operaio2 OPERAIO)
        {
            if (OPERAIO == null)
            {
                return;
            }

            OPERAIO.SetMansPerOpePerRepCorr(m_REPARTO.RepCod.ToString(), App.ThisApp.HandleData.AttivitaOperaiList, false);
        }

        /// <summary>
        /// Writes the department's current code into every link collected during editing, for
        /// operators flagged HaCorrispondenze and for terminals, before those links are saved.
        /// </summary>
        private void UpdateRepCodOnCorr()
        {
            foreach (Operaio2 OPE in App.ThisApp.HandleData.OperaiList)
            {
                if (OPE == null)
                {
                    // A null entry ends the whole scan, not only that entry.
                    break;
                }

                if (OPE.HaCorrispondenze)
                {
                    foreach (CCorrispondenzaId CORR in OPE.MansioniPerOperaioPerReparto)
                    {
                        if (CORR != null)
                        {
                            CORR.CorrId0 = m_REPARTO.RepCod.ToString();
                        }
                    }
                }
            }

            // Special management for repaart_term table
            foreach (CCorrispondenzaId CORR in m_REPARTO.TerminaliPerReparto)
            {
                if (CORR != null)
                {
                    CORR.CorrId0 = m_REPARTO.RepCod.ToString();
                }
            }
        }

        #endregion PRIVATE_METHODS

        #region HANDLES

        /// <summary>
        /// Index in LB_OPERAI of the operator shown before the current one; -1 until the first
        /// selection, so nothing is stored then.
        /// </summary>
        private int m_iPrevSelectedIndex;
        /// <summary>
        /// True when Reparti was empty as the window opened.
        /// </summary>
        private bool m_bRepartiWasEmpty;
        /// <summary>
        /// The department being edited, the same object as App.ThisApp.RepartoSel.
        /// </summary>
        private Reparto m_REPARTO;

        #endregion HANDLES

        #region EVENTS

        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is OurCmdButton))
            {
                return;
            }

            OurCmdButton BTN = e.OriginalSource as OurCmdButton;

            // Only the three dialog buttons are handled; other command buttons keep their event
            // unhandled.
            if ((BTN.Name != "BTN_OK") && (BTN.Name != "BTN_ANNULLA") && (BTN.Name != "BTN_OK_ALTRA"))
            {
                return;
            }

            e.Handled = true;

            // Cancel writes nothing and does not set DialogResult.
            if (BTN.Name == "BTN_ANNULLA")
            {
                return;
            }

            // fields validation before "ok"
            BindingExpression NameBinding;

            // REP_NOT_EMPTY
            NameBinding = TBOX_DESCR.GetBindingExpression(TextBox.TextProperty);
            if (NameBinding != null)
            {
                // Both bindings are Explicit, so the department changes only when OK is pressed
                // and is left untouched on cancel. The alert left in the box by an earlier press
                // is not pushed as the description.
                if (TBOX_DESCR.Text != Resx.APPSTR_USERINPUT_ALERT_SETDATA)
                    NameBinding.UpdateSource();

                // An empty description puts the alert text in the box, selected so the next typing
                // replaces it, and stops the save until OK is pressed again.
                if (m_REPARTO.Descrizione.Length == 0)
                {
                    FocusManager.SetFocusedElement(this, TBOX_DESCR);
                    TBOX_DESCR.Text = Resx.APPSTR_USERINPUT_ALERT_SETDATA;
                    TBOX_DESCR.SelectAll();

                    return;
                }
            }

            // The default flag is pushed only after the description check passed.
            NameBinding = CHK_DEFAULT.GetBindingExpression(CheckBox.IsCheckedProperty);
            if (NameBinding != null)
            {
                NameBinding.UpdateSource();
            }

            // Mem
            bool bMEMRESULT = App.ThisApp.HandleData.Save(m_REPARTO, base.ResultMessage);

            if (bMEMRESULT)
            {
                // A new department joins Reparti only after its save succeeded, and its code is
                // then copied into the pending links.
                if (IsNuovoReparto)
                {
                    App.ThisApp.HandleData.Reparti.Add(m_REPARTO);
                    UpdateRepCodOnCorr();
                }

                if (m_REPARTO.IsDefault)
                {
                    App.ThisApp.HandleData.Reparti.ResetDefault(m_REPARTO.RepCod);
                }
            }

            // Operatori
            if (bMEMRESULT)
            {
                // Memo
                Operaio2 OPE = LB_OPERAI.SelectedItem as Operaio2;
                if (OPE != null)
                {
                    // The operator still selected was never stored by a selection change, so its
                    // task state is stored now before links are written.
                    MemCorrStatus(ref OPE);
                }

                // Pass 1 - delete all corrispondences
                string strDeleteCmd = DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.DELETE_ALL_ID0,
                                                                  CorrAssociazioneTypes.MANSIONI_OPERAI_X_REPARTO,
                                                                  m_REPARTO.RepCod.ToString(), "", "");

                // Pass 1 removes every stored operator-task link for this department code, so pass
                // 2 writes the full set instead of merging with old rows.
                bMEMRESULT = App.ThisApp.HandleData.DeleteCorrId(strDeleteCmd, base.ResultMessage);

                // Pass 2 - add new ones
                foreach (Operaio2 OP in App.ThisApp.HandleData.OperaiList)
                {
                    // A failed delete stops here, before links are written on top of the old ones.
                    if (!bMEMRESULT)
                        break;
                    if (OP == null)
                    {
                        // A null operator counts as a failure and skips the remaining operators
                        // and the terminal step.
                        bMEMRESULT = false;
                        break;
                    }

                    if (OP.HaCorrispondenze)
                    {
                        // Only operators flagged HaCorrispondenze get their links for this
                        // department saved.
                        bMEMRESULT = App.ThisApp.HandleData.Save(OP.MansioniPerOperaioPerReparto, base.ResultMessage);
                        if (!bMEMRESULT)
                        {
                            break;
                        }
                    }
                }
            }

            // Terminali
            if (bMEMRESULT)
            {
                // Delete All
                if (m_REPARTO.TerminaliPerReparto.Count > 0)
                {
                    // Stored terminal links are deleted with the command built from the first
                    // link, then the list is cleared and rebuilt from every Terminale flagged
                    // HaCorrispondenze, even when the delete failed; only the save below is
                    // skipped then. Example: three terminals with two flagged give two new links
                    // keyed by this department code.
                    bMEMRESULT = App.ThisApp.HandleData.DeleteCorrId(m_REPARTO.TerminaliPerReparto[0].GetDeleteAllId1PerId0Cmd(), base.ResultMessage);
                    m_REPARTO.TerminaliPerReparto.Clear();
                }

                // Add && Update
                foreach (Terminale TERM in App.ThisApp.HandleData.Terminali)
                {
                    if (TERM.HaCorrispondenze)
                    {
                        CCorrispondenzaId CORR = new CCorrispondenzaId(CorrAssociazioneTypes.REPARTI_TERMINALI,
                                                                       m_REPARTO.RepCod.ToString(),
                                                                       TERM.TermCod.ToString(), "");
                        m_REPARTO.TerminaliPerReparto.Add(CORR);
                    }
                }

                if (bMEMRESULT)
                {
                    bMEMRESULT = App.ThisApp.HandleData.Save(m_REPARTO.TerminaliPerReparto, base.ResultMessage);
                }
            }

            if (bMEMRESULT)
            {
                // Count 1 together with m_bRepartiWasEmpty means this save created the first
                // department.
                if ((App.ThisApp.HandleData.Reparti.Count == 1) && m_bRepartiWasEmpty)
                {
                    // Si abilita la differenziazione e si avverte l'utente che deve associare il suo terminale 
                    // al reparto appena creato
                    base.ResultMessage.AppendLine().Append(Resx.USRMSGTXT_ALERT_CAN_DIFF);
                }
            }
            else
            {
                // A failure that left no message gets the generic save-failed text.
                if (base.ResultMessage.Length == 0)
                {
                    base.ResultMessage.Append(Resx.USRMSGTXT_MEM_FAILED);
                }
            }

            this.IsOkAltraClicked = (BTN.Name == "BTN_OK_ALTRA");
            // DialogResult becomes true whether or not saving succeeded; the outcome is carried in
            // ResultMessage.
            base.DialogResult = true;
        }

        private void REPARTO_WINDOW_Closed(object sender, EventArgs e)
        {
            MainWnd WND = null;
            // Only a MainWnd owner is told to unblur, with IsNuovoReparto passed along.
            if (base.Owner is MainWnd)
            {
                WND = base.Owner as MainWnd;
                WND.UnBlur(IsNuovoReparto);
            }
        }

        private void REPARTO_WINDOW_Loaded(object sender, RoutedEventArgs e)
        {
            if (base.Owner is MainWnd)
            {
                MainWnd WND = base.Owner as MainWnd;

                // The owner's scaling slider value is copied and applied as a uniform layout
                // scale; for example 1.25 enlarges the window by a quarter in both directions.
                SLIDER_4SCALING.Value = WND.SLIDER_4SCALING.Value;
                this.LayoutTransform = new ScaleTransform(SLIDER_4SCALING.Value, SLIDER_4SCALING.Value);
            }
        }

        private void LB_OPERAI_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;

            if ((LB_OPERAI.SelectedItem as Operaio2) == null)
            {
                return;
            }

            // Before switching, the task state of the previously selected operator is stored;
            // reselecting the same index stores nothing.
            if ((m_iPrevSelectedIndex >= 0) && (m_iPrevSelectedIndex != LB_OPERAI.SelectedIndex))
            {
                Operaio2 OPE = LB_OPERAI.Items[m_iPrevSelectedIndex] as Operaio2;
                MemCorrStatus(ref OPE);
            }

            m_iPrevSelectedIndex = LB_OPERAI.SelectedIndex;

            if (LB_MANSIONI != null)
            {
                // ItemsSource is first replaced with an empty collection so the list drops its old
                // items before the task flags are recomputed for the new operator and this
                // department.
                LB_MANSIONI.ItemsSource = new Collection<AttivitaOperai>();
                App.ThisApp.HandleData.AttivitaOperaiList.SetHaCorrispondenzeStatus(((Operaio2)LB_OPERAI.SelectedItem), m_REPARTO);
                LB_MANSIONI.ItemsSource = App.ThisApp.HandleData.GetMansioniOrderedByCorrStatus();
            }
        }

        #endregion EVENTS
    }
}
