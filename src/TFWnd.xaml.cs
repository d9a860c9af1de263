/*
 * Edits and saves the settings of the selected terminal. The constructor loads the terminal, the
 * operator correspondences, the jobs to process and the saved window state and style rows, then
 * fills the combo boxes and selects the stored values. Choosing an operator in LB_OPERAI records
 * the correspondences of the operator left behind and rebuilds the mansioni and lavorazioni lists
 * for the new one. On OK, UpdateData writes the controls back into the terminal. The window
 * behaviors, the per-operator correspondences and the terminal are then saved in that order, each
 * step only when the previous one succeeded, and ResultMessage gathers the outcome for the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Data.Utility;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;
using Primitives = System.Windows.Controls.Primitives;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for TFWnd.xaml
    /// </summary>
    public partial class TFWnd : BaseWindow
    {
        #region Fields
        /// <summary>
        /// Index in LB_OPERAI of the operator whose lists are on screen; -1 until the first
        /// selection, so that selection has no previous operator to record.
        /// </summary>
        int m_iPrevSelectedIndex;
        /// <summary>
        /// Terminal being edited; it is the same instance as App.ThisApp.TerminaleSel and is the
        /// window's DataContext, so bindings write straight into it.
        /// </summary>
        Terminale m_TERMINALE;
        /// <summary>
        /// Job list loaded once in the constructor; its correspondence flags are recomputed each
        /// time a different operator is selected.
        /// </summary>
        Commesse m_CommesseDaLav;
        /// <summary>
        /// Rows holding the main window state and style for this terminal, loaded by
        /// LoadUIControlsSettings and saved on OK.
        /// </summary>
        Behaviors m_UI_CONTROLS_STATE;
        #endregion

        #region Properties
        /// <summary>
        /// Reads or replaces the job list used by the lavorazioni list and by the saves; a list set
        /// after construction is not reloaded, since LoadCommesseDaLav runs only in the
        /// constructor.
        /// </summary>
        public Commesse CommesseDaLav
        {
            get { return m_CommesseDaLav; }
            set { m_CommesseDaLav = value; }
        }
        #endregion

        #region Construction
        public TFWnd()
        {
            InitializeComponent();

            this.m_iPrevSelectedIndex = -1;
            this.m_TERMINALE = App.ThisApp.TerminaleSel;
            if (null == this.m_TERMINALE)
            {
                // With no selected terminal, a new one is created and stored back in the app, so
                // the app and this window share one instance.
                this.m_TERMINALE = new Terminale(true);
                App.ThisApp.TerminaleSel = this.m_TERMINALE;
            }
            this.m_UI_CONTROLS_STATE = new Behaviors();

            // Any failed load turns HasErrorsOnInit on, and the |= keeps it on; the jobs must be
            // loaded here because selecting the first operator below reads m_CommesseDaLav.
            App.ThisApp.HandleData.LoadDifferenziazioneCorrente();
            this.HasErrorsOnInit |= !App.ThisApp.HandleData.LoadCorrispondenzeOperai(CorrAssociazioneTypes.AssociazioneOperaioTerm, this.m_TERMINALE.TermCod.ToString(), this.ResultMessage);
            this.HasErrorsOnInit |= !App.ThisApp.HandleData.LoadCorrispondenzeOperai(CorrAssociazioneTypes.AssociazioneOperaioMansione, this.m_TERMINALE.TermCod.ToString(), this.ResultMessage);
            this.HasErrorsOnInit |= !this.LoadCommesseDaLav();
            this.HasErrorsOnInit |= !this.LoadUIControlsSettings();
            // From here on, the bindings in the markup read and write the terminal's properties.
            this.DataContext = this.m_TERMINALE;

            //..azzero il flag di corrispondenze per tutti gli operai di tutti gli elementi (mansioni e commesse)
            App.ThisApp.HandleData.AttivitaOperaiList.SetHaCorrispondenzeStatus(null);
            this.m_CommesseDaLav.SetHaCorrispondenzeStatus(null);

            // Each combo box gets an ItemBaseList built from an array of texts. The window state
            // and style entries are the enum names, which are the same texts the selection helpers
            // compare against Enum.GetName, for example WindowState.Maximized gives "Maximized".
            Array theArray = Array.CreateInstance(typeof(string), 3);
            theArray.SetValue(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_MODALOP_5STELLE, 0);
            theArray.SetValue(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_MODALOP_ESTERNA, 1);
            theArray.SetValue(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_MODALOP_TIME_MACHINE, 2);
            ItemBaseList list = new ItemBaseList(theArray, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_URIPACK_MODAL_OP);
            Binding newBind = new Binding();
            newBind.Source = list;
            this.CB_MODE_OP.SetBinding(ItemsControl.ItemsSourceProperty, newBind);

            theArray = Array.CreateInstance(typeof(string), 3);
            theArray.SetValue(WindowState.Maximized.ToString(), 0);
            theArray.SetValue(WindowState.Minimized.ToString(), 1);
            theArray.SetValue(WindowState.Normal.ToString(), 2);
            list = new ItemBaseList(theArray, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_URIPACK_MODAL_OP);
            newBind = new Binding();
            newBind.Source = list;
            this.CB_WIN_STATE.SetBinding(ItemsControl.ItemsSourceProperty, newBind);

            theArray = Array.CreateInstance(typeof(string), 4);
            theArray.SetValue(WindowStyle.None.ToString(), 0);
            theArray.SetValue(WindowStyle.SingleBorderWindow.ToString(), 1);
            theArray.SetValue(WindowStyle.ThreeDBorderWindow.ToString(), 2);
            theArray.SetValue(WindowStyle.ToolWindow.ToString(), 3);
            list = new ItemBaseList(theArray, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_URIPACK_MODAL_OP);
            newBind = new Binding();
            newBind.Source = list;
            this.CB_WIN_STYLE.SetBinding(ItemsControl.ItemsSourceProperty, newBind);

            theArray = Array.CreateInstance(typeof(string), 3);
            theArray.SetValue(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_SKIN_DEFENTRYVALUE, 0);
            theArray.SetValue(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_SKIN_SELROZO, 1);
            theArray.SetValue(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_SKIN_BASIC, 2);
            list = new ItemBaseList(theArray, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_URIPACK_SKIN);
            newBind = new Binding();
            newBind.Source = list;
            this.CB_SKIN.SetBinding(ItemsControl.ItemsSourceProperty, newBind);

            // The tab index is forced to 0 only when the current differentiation is not analytic;
            // otherwise the tab selected in the markup stays.
            if (!App.ThisApp.HandleData.DifferenziazioneCorrente.IsDiffAnalitica)
                this.TABCTL_TF.SelectedIndex = 0;
            // Selecting the first operator raises LB_OPERAI_SelectionChanged, which fills the
            // mansioni and lavorazioni lists; it relies on the flags having been cleared just
            // above.
            this.LB_OPERAI.SelectedIndex = 0;
            this.SetCbSkinSelectedItem(this.m_TERMINALE.SkinName);
            this.SetCbModOpSelectedItem(this.m_TERMINALE.ModalitaOperativa);
            this.SetCbWinStateSelectedItem(Enum.GetName(typeof(WindowState), this.m_TERMINALE.WindowState));
            this.SetCbWinSyleSelectedItem(Enum.GetName(typeof(WindowStyle), this.m_TERMINALE.WindowStyle));
            // A stored text that matches no entry (or a new terminal) gets the first entry, so OK always finds a choice.
            foreach (ComboBox cb in new ComboBox[] { this.CB_SKIN, this.CB_MODE_OP, this.CB_WIN_STATE, this.CB_WIN_STYLE })
                if (cb.SelectedIndex < 0) cb.SelectedIndex = 0;
            // The operator slot of both headers is filled with the generic selection text, and the
            // terminal slot with the terminal description.
            this.TXTBLK_HEADER_MANS.SetText(DRAROTEC.Touch.Resources.Properties.Resources.APPLBL_TIT_MANSXOPE,
                DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_SELEZ,
                DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, this.m_TERMINALE.DescrizioneTerminale);
            this.TXTBLK_HEADER_LAV.SetText(DRAROTEC.Touch.Resources.Properties.Resources.APPLBL_TIT_LAVXOPE,
                DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_SELEZ,
                DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, this.m_TERMINALE.DescrizioneTerminale);

            // Registered on the window, so clicks of any OurCmdButton inside it arrive here;
            // OnCmdBtnClick filters them by name.
            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(this.OnCmdBtnClick));
            // The window closes before it is shown whenever any load in the constructor failed.
            if (this.HasErrorsOnInit)
                this.Close();
        }

        /// <summary>
        /// Creates the job list with the default ordering only on first use, then loads it from row
        /// 0 with at most MaxRowLoadedResultSet rows. The result counts and the fresh StringBuilder
        /// are discarded, so load messages do not reach ResultMessage; the return value is the
        /// load's success.
        /// </summary>
        bool LoadCommesseDaLav()
        {
            if (null == this.m_CommesseDaLav)
            {
                string strOrderQry = string.Empty;
                App.ThisApp.HandleData.LoadDefaultOrderCommesse(out strOrderQry);
                this.m_CommesseDaLav = new Commesse(strOrderQry);
            }
            int iResultCount, iMaxLoadableResults = 0;
            return App.ThisApp.HandleData.Load(LoadTypes.Commesse, 0, 0, this.m_CommesseDaLav, false,
                false, App.ThisApp.MaxRowLoadedResultSet, out iResultCount, out iMaxLoadableResults,
                new System.Text.StringBuilder());
        }

        bool LoadUIControlsSettings()
        {
            bool uiCtrlLoaded = false;
            // The query asks only for the main window state and style rows of this terminal.
            System.Text.StringBuilder strSqlQuery = this.m_UI_CONTROLS_STATE.GetLoadQuery(
                BehaviorTypes.StatoControlliUtente, false, new System.Collections.Generic.List<BehaviorIDs>() {
                        BehaviorIDs.ControlloUtente_MainWindowState, BehaviorIDs.ControlloUtente_MainWindowStyle },
                m_TERMINALE.TermCod);
            uiCtrlLoaded = App.ThisApp.HandleData.LoadBehaviors(this.m_UI_CONTROLS_STATE, strSqlQuery.ToString(), null);
            // Parsing writes directly into the terminal's fields; a text that does not parse
            // leaves the enum default, WindowState.Normal or WindowStyle.None.
            foreach (Behavior behavior in this.m_UI_CONTROLS_STATE)
            {
                if (behavior.IsMainWindowState)
                    Enum.TryParse<WindowState>(behavior.UIControlValue, out m_TERMINALE.m_WindowState);
                if (behavior.IsMainWindowStyle)
                    Enum.TryParse<WindowStyle>(behavior.UIControlValue, out m_TERMINALE.m_WindowStyle);
            }

            // Success reflects only the behavior load, not whether the stored texts parsed.
            return uiCtrlLoaded;
        }

        /// <summary>
        /// Records in the operator its mansioni and lavorazioni correspondences for this terminal,
        /// taken from the shared activity list and from the job list. It is called when leaving an
        /// operator and before saving; a null operator is ignored.
        /// </summary>
        void MemCorrStatus(ref Operaio2 OPERAIO)
        {
            if (null == OPERAIO)
                return;

            OPERAIO.SetMansCorr(m_TERMINALE.TermCod.ToString(), App.ThisApp.HandleData.AttivitaOperaiList, false);
            OPERAIO.SetLavCorr(m_TERMINALE.TermCod.ToString(), m_CommesseDaLav, false);
        }

        /// <summary>
        /// Selects the first entry whose ItemDescr equals the stored text; with no match the
        /// selection is left as it is, and the constructor then falls back to the first entry.
        /// </summary>
        void SetCbSkinSelectedItem(string strSkinAttiva)
        {
            for (int i = 0; i < this.CB_SKIN.Items.Count; i++)
            {
                TouchItemBase currItem = this.CB_SKIN.Items[i] as TouchItemBase;
                if (currItem.ItemDescr == strSkinAttiva)
                {
                    this.CB_SKIN.SelectedItem = currItem;
                    break;
                }
            }
        }

        void SetCbModOpSelectedItem(string strModalitaOperativa)
        {
            for (int i = 0; i < this.CB_MODE_OP.Items.Count; i++)
            {
                TouchItemBase currItem = this.CB_MODE_OP.Items[i] as TouchItemBase;
                if (currItem.ItemDescr == strModalitaOperativa)
                {
                    this.CB_MODE_OP.SelectedItem = currItem;
                    break;
                }
            }
        }

        /// <summary>
        /// Items that are not TouchItemBase are skipped instead of failing the comparison.
        /// </summary>
        void SetCbWinStateSelectedItem(string sWindowState)
        {
            foreach (var item in this.CB_WIN_STATE.Items)
            {
                if ((item is TouchItemBase) && (item as TouchItemBase).ItemDescr == sWindowState)
                {
                    this.CB_WIN_STATE.SelectedItem = item;
                    break;
                }
            }
        }

        void SetCbWinSyleSelectedItem(string sWindowStyle)
        {
            foreach (var item in this.CB_WIN_STYLE.Items)
            {
                if ((item is TouchItemBase) && (item as TouchItemBase).ItemDescr == sWindowStyle)
                {
                    this.CB_WIN_STYLE.SelectedItem = item;
                    break;
                }
            }
        }
        #endregion

        #region Events Handling
        /// <summary>
        /// Takes the scale from the owner's slider only when the owner is MainWnd, so this dialog
        /// opens at the same zoom; other owners keep the markup values.
        /// </summary>
        void TF_WINDOW_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Owner is MainWnd)
            {
                MainWnd mainWnd = this.Owner as MainWnd;
                this.SLIDER_4SCALING.Value = mainWnd.SLIDER_4SCALING.Value;
                this.LayoutTransform = new ScaleTransform(this.SLIDER_4SCALING.Value, this.SLIDER_4SCALING.Value);
            }
        }

        /// <summary>
        /// Handles OK, the "altro" OK and cancel; any other command button is ignored and left to
        /// continue routing. Cancel closes the dialog with a false result and saves nothing.
        /// </summary>
        void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is OurCmdButton))
                return;
            OurCmdButton thisButton = e.OriginalSource as OurCmdButton;
            if ((thisButton.Name != "BTN_OK") && (thisButton.Name != "BTN_ANNULLA") && (thisButton.Name != "BTN_OK_ALTRO"))
                return;

            // If this event is not marked as handled (by a button click) then the parent
            // window will receive it a 2nd time and already acquired data will be reset.
            e.Handled = true;
            if (thisButton.Name == "BTN_ANNULLA")
            {
                this.DialogResult = false;
                return;
            }

            // This check must run before UpdateData, because UpdateData writes the controls into
            // the terminal and every comparison would then be equal. The texts are compared as
            // strings: a stored duration of 300 matches "300" but not "0300", and the latter asks
            // for a restart.
            bool bRestartTF;
            if (this.TBOX_DESCR.Text == this.m_TERMINALE.DescrizioneTerminale
                && ((TouchItemBase)this.CB_MODE_OP.SelectedItem).ItemDescr == this.m_TERMINALE.ModalitaOperativa
                && ((TouchItemBase)this.CB_WIN_STATE.SelectedItem).ItemDescr == Enum.GetName(typeof(WindowState), this.m_TERMINALE.WindowState)
                && ((TouchItemBase)this.CB_WIN_STYLE.SelectedItem).ItemDescr == Enum.GetName(typeof(WindowStyle), this.m_TERMINALE.WindowStyle)
                && ((TouchItemBase)this.CB_SKIN.SelectedItem).ItemDescr == this.m_TERMINALE.SkinName
                && this.CHKBOX_ENTUSC.IsChecked == this.m_TERMINALE.ConBottoniEntUsc
                && this.CHKBOX_TIMER.IsChecked == this.m_TERMINALE.TimerOperazioniAbilitato
                && this.TBOX_DURATA.Text == this.m_TERMINALE.DurataMaxInattivitaOperatoreInSecondi.ToString()
                && this.TBOX_SENTP_SRVRNAME.Text == this.m_TERMINALE.SentinelProtectionServerHostName)
                bRestartTF = false;
            else
                bRestartTF = true;
            // Also reports whether either correspondence checkbox changed, which drives the
            // restart notice and the final message.
            bool bChangesAbilitazioneDiff;
            bool flg = this.UpdateData(out bChangesAbilitazioneDiff);

            // The window state and style rows are saved before the correspondences.
            if (flg)
                flg = App.ThisApp.HandleData.Save(this.m_UI_CONTROLS_STATE, this.ResultMessage);

            if (flg)
            {
                // The operator on screen is recorded here, because the selection handler records
                // an operator only when switching away from it.
                Operaio2 theOperaio = this.LB_OPERAI.SelectedItem as Operaio2;
                if (null != theOperaio)
                    this.MemCorrStatus(ref theOperaio);
                // All operator, mansione and terminal correspondences of this terminal are purged
                // first, so the saves below write the full set again rather than adding to old
                // rows.
                flg = App.ThisApp.HandleData.DeleteCorrId(
                        DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.PurgeByID, CorrAssociazioneTypes.AssociazioneOperaioMansioneTerm, this.m_TERMINALE.TermCod.ToString()), this.ResultMessage);
                foreach (Operaio2 currOp in App.ThisApp.HandleData.OperaiList)
                {
                    // A failed purge stops here, before rows are written on top of the old ones.
                    if (!flg)
                        break;
                    // A null entry in the operator list counts as a failure and stops the loop.
                    if (null == currOp)
                    {
                        flg = false;
                        break;
                    }
                    // Only operators flagged with correspondences are saved. The &= still runs the
                    // lavorazioni save when the mansioni save failed; the loop then stops.
                    if (currOp.HaCorrispondenze)
                    {
                        flg = App.ThisApp.HandleData.Save(currOp.MansioniPerOperaioPerTerminale, this.ResultMessage);
                        flg &= App.ThisApp.HandleData.Save(currOp.LavorazioniPerOperaioPerTerminale, this.ResultMessage);
                        if (!flg)
                            break;
                    }
                }
            }
            // The terminal is saved last, only after every earlier save succeeded.
            if (flg)
                flg = App.ThisApp.HandleData.Save(this.m_TERMINALE, this.ResultMessage);

            // On success, a restart notice is added after a new line when a compared setting or a
            // correspondence switch changed.
            if (flg) // Salvataggio Ok
            {
                if (bRestartTF || bChangesAbilitazioneDiff)
                    this.ResultMessage.AppendLine().Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_RESTART_TF);
            }
            else // Salvataggio Fallito
            {
                // A failure keeps any detailed messages already gathered and adds the generic
                // failure text only when there are none.
                if (this.ResultMessage.Length == 0)
                    this.ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED);
            }
            // The result is true on failure too; the caller reads ResultMessage to tell the cases
            // apart. The code after this line still runs, so the lines below still reach
            // ResultMessage.
            this.DialogResult = true;

            // After a successful save with a changed switch, the message says whether
            // correspondences are now on, meaning at least one of the two kinds is enabled, or
            // off.
            if (flg && bChangesAbilitazioneDiff)
            {
                if (this.m_TERMINALE.AssociazioniTermOpeManAbilitate || this.m_TERMINALE.AssociazioniTermOpeLavAbilitate)
                    this.ResultMessage.AppendLine(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_PROMEM_CORR_ON);
                else
                    this.ResultMessage.AppendLine(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_PROMEM_CORR_OFF);
            }
        }

        /// <summary>
        /// Writes the dialog's controls into the terminal and its behavior rows. The out flag turns
        /// true when either correspondence checkbox differs from the terminal's value before it is
        /// written back; for example, a stored false with the mansioni box checked sets it. A
        /// failed cast of a combo box item returns false but the remaining bindings are still
        /// pushed.
        /// </summary>
        bool UpdateData(out bool bCambiataAbilitazioneAssociazioni)
        {
            bCambiataAbilitazioneAssociazioni = false;
            bool flg = true;
            // UpdateSource pushes the control's current value into its bound terminal property; a
            // control with no binding is skipped.
            BindingExpression theBindExpr = this.TBOX_IDTERM.GetBindingExpression(TextBox.TextProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();
            theBindExpr = this.TBOX_DESCR.GetBindingExpression(TextBox.TextProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();
            // The combo boxes are read through their selected items and written directly, not
            // through bindings.
            try
            {
                this.m_TERMINALE.ModalitaOperativa = ((TouchItemBase)this.CB_MODE_OP.SelectedItem).ItemDescr;
                this.m_TERMINALE.SkinName = ((TouchItemBase)this.CB_SKIN.SelectedItem).ItemDescr;
                Enum.TryParse<WindowState>(((TouchItemBase)this.CB_WIN_STATE.SelectedItem).ItemDescr, out m_TERMINALE.m_WindowState);
                Enum.TryParse<WindowStyle>(((TouchItemBase)this.CB_WIN_STYLE.SelectedItem).ItemDescr, out m_TERMINALE.m_WindowStyle);
                // With no rows loaded for this terminal, two new rows marked IsNew are created
                // from the current selections. A list that already has rows is only updated.
                if (0 == this.m_UI_CONTROLS_STATE.Count)
                {
                    this.m_UI_CONTROLS_STATE.Add(new Behavior()
                    {
                        ID = BehaviorIDs.ControlloUtente_MainWindowState,
                        Tipo = BehaviorTypes.StatoControlliUtente,
                        Descrizione = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_TIP_MAIN_WIN_STATE,
                        UIControlValue = ((TouchItemBase)this.CB_WIN_STATE.SelectedItem).ItemDescr,
                        Abilitato = true,
                        TermCod = m_TERMINALE.TermCod,
                        IsNew = true
                    });
                    this.m_UI_CONTROLS_STATE.Add(new Behavior()
                    {
                        ID = BehaviorIDs.ControlloUtente_MainWindowStyle,
                        Tipo = BehaviorTypes.StatoControlliUtente,
                        Descrizione = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_TIP_MAIN_WIN_STYLE,
                        UIControlValue = ((TouchItemBase)this.CB_WIN_STYLE.SelectedItem).ItemDescr,
                        Abilitato = true,
                        TermCod = m_TERMINALE.TermCod,
                        IsNew = true
                    });
                }
                else
                {
                    // TermCod is copied again because the bindings above may have changed the
                    // terminal's code.
                    foreach (Behavior behavior in this.m_UI_CONTROLS_STATE)
                    {
                        behavior.TermCod = m_TERMINALE.TermCod;
                        if (behavior.IsMainWindowState)
                            behavior.UIControlValue = ((TouchItemBase)this.CB_WIN_STATE.SelectedItem).ItemDescr;
                        if (behavior.IsMainWindowStyle)
                            behavior.UIControlValue = ((TouchItemBase)this.CB_WIN_STYLE.SelectedItem).ItemDescr;
                    }
                }
            }
            catch (InvalidCastException e)
            {
                // The detail text is appended to ResultMessage, which OnCmdBtnClick keeps instead
                // of the generic failure text.
                this.ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED_DETT).Append(e.Message);
                flg = false;
            }
            // The checkbox is compared with the terminal before UpdateSource, since after the push
            // the two would always match.
            theBindExpr = this.CHKBOX_DIFF_MAN_ONOFF.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            if (null != theBindExpr)
            {
                if (this.CHKBOX_DIFF_MAN_ONOFF.IsChecked.Value != this.m_TERMINALE.AssociazioniTermOpeManAbilitate)
                    bCambiataAbilitazioneAssociazioni = true;
                theBindExpr.UpdateSource();
            }
            theBindExpr = this.CHKBOX_DIFF_LAV_ONOFF.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            if (null != theBindExpr)
            {
                if (this.CHKBOX_DIFF_LAV_ONOFF.IsChecked.Value != this.m_TERMINALE.AssociazioniTermOpeLavAbilitate)
                    bCambiataAbilitazioneAssociazioni = true;
                theBindExpr.UpdateSource();
            }
            // The remaining checkboxes and text boxes are pushed without any change check.
            theBindExpr = this.CHKBOX_SPOSTA_LAV_ONOFF.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();
            theBindExpr = this.CHKBOX_TERMINA_LAV_ONOFF.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();
            theBindExpr = this.CHKBOX_ENABLE_VIS_PREZZI.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();
            theBindExpr = this.CHKBOX_ENABLE_DURATA_LAVORO.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();
            theBindExpr = this.CHKBOX_ENTUSC.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();
            theBindExpr = this.CHKBOX_TIMER.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();
            theBindExpr = this.TBOX_DURATA.GetBindingExpression(TextBox.TextProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();
            theBindExpr = this.TBOX_SENTP_SRVRNAME.GetBindingExpression(TextBox.TextProperty);
            if (null != theBindExpr)
                theBindExpr.UpdateSource();

            return flg;
        }
        #endregion

        #region Handles UI events
        /// <summary>
        /// Marking the event handled stops this SelectionChanged from bubbling up to the enclosing
        /// tab control.
        /// </summary>
        void LB_OPERAI_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            Operaio2 theOperaio = this.LB_OPERAI.SelectedItem as Operaio2;

            if (null == theOperaio)
                return;

            //..memorizzo le corrispondenze man/lav dell'operatore precedentemente selezionato
            if (this.m_iPrevSelectedIndex >= 0 && this.m_iPrevSelectedIndex != this.LB_OPERAI.SelectedIndex)
            {
                // The operator being left is recorded before the lists are rebuilt, so its
                // selections stay in memory until OK saves them.
                Operaio2 PrevOperaio = this.LB_OPERAI.Items[this.m_iPrevSelectedIndex] as Operaio2;
                this.MemCorrStatus(ref PrevOperaio);
            }
            // Remembered so the next selection change knows which operator to record.
            this.m_iPrevSelectedIndex = this.LB_OPERAI.SelectedIndex;

            //Recupero le corrispondenze man/lav dell'operatore corrente (nuova selezione)
            if (null != this.LB_MANSIONI)
            {
                // The list is emptied first, then the flags are set for the new operator, and only
                // then is the new source requested, so it is built from this operator's flags.
                this.LB_MANSIONI.ItemsSource = new System.Collections.ObjectModel.Collection<AttivitaOperai>();
                App.ThisApp.HandleData.AttivitaOperaiList.SetHaCorrispondenzeStatus(theOperaio);
                this.LB_MANSIONI.ItemsSource = App.ThisApp.HandleData.GetMansioniOrderedByCorrStatus();
            }
            if (null != this.LB_LAVORAZIONI)
            {
                this.LB_LAVORAZIONI.ItemsSource = new System.Collections.ObjectModel.Collection<Commessa>();
                this.m_CommesseDaLav.SetHaCorrispondenzeStatus(theOperaio);
                // The same three steps as for the mansioni, applied to the job list held by this
                // window.
                this.LB_LAVORAZIONI.ItemsSource = App.ThisApp.HandleData.GetCommesseDaLavOrderedByCorrStatus(this.m_CommesseDaLav);
            }

            //..aggiorno le label descriventi operaio e terminale correnti
            this.TXTBLK_HEADER_MANS.SetText(DRAROTEC.Touch.Resources.Properties.Resources.APPLBL_TIT_MANSXOPE,
                DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, theOperaio.ItemDescr,
                DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, this.m_TERMINALE.DescrizioneTerminale);
            // Both headers now show the selected operator's description with the terminal
            // description.
            this.TXTBLK_HEADER_LAV.SetText(DRAROTEC.Touch.Resources.Properties.Resources.APPLBL_TIT_LAVXOPE,
                DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, theOperaio.ItemDescr,
                DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, this.m_TERMINALE.DescrizioneTerminale);
        }

        /// <summary>
        /// After the first render the window keeps the size it measured from its content, so later
        /// list changes do not resize it.
        /// </summary>
        void TF_WINDOW_ContentRendered(object sender, EventArgs e)
        {
            this.SizeToContent = SizeToContent.Manual;
        }

        /// <summary>
        /// Flags every operator in LB_OPERAI as having correspondences, so each of them is saved on
        /// OK.
        /// </summary>
        void BTN_SEL_ALL_OPE_Click(object sender, RoutedEventArgs e)
        {
            foreach (Operaio2 currOpe in this.LB_OPERAI.Items)
                currOpe.HaCorrispondenze = true;
        }

        /// <summary>
        /// Clears the flag on every operator in LB_OPERAI, so none of them is saved on OK after the
        /// purge.
        /// </summary>
        void BTN_DESEL_ALL_OPE_Click(object sender, RoutedEventArgs e)
        {
            foreach (Operaio2 currOpe in this.LB_OPERAI.Items)
                currOpe.HaCorrispondenze = false;
        }

        /// <summary>
        /// These four buttons only select or unselect every entry of the mansioni or lavorazioni
        /// list on screen.
        /// </summary>
        void BTN_SEL_ALL_MANS_Click(object sender, RoutedEventArgs e)
        {
            this.LB_MANSIONI.SelectAll();
        }

        void BTN_DESEL_ALL_MANS_Click(object sender, RoutedEventArgs e)
        {
            this.LB_MANSIONI.UnselectAll();
        }

        void BTN_SEL_ALL_LAV_Click(object sender, RoutedEventArgs e)
        {
            this.LB_LAVORAZIONI.SelectAll();
        }

        void BTN_DESEL_ALL_LAV_Click(object sender, RoutedEventArgs e)
        {
            this.LB_LAVORAZIONI.UnselectAll();
        }
        #endregion
    }
}
