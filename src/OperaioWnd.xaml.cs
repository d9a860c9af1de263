/*
 * A WPF dialog for editing one worker: personal details, photo, role, and which tasks and jobs the
 * worker is linked to on each terminal. The constructor takes the worker from
 * App.ThisApp.OperaioSel, creating and publishing a new one when none is set. It then loads the
 * worker's correspondence collections and the job list, binds the three list boxes, and selects
 * the first terminal. Each time the terminal selection changes, the links shown for the terminal
 * being left are written back into the worker before the lists are rebuilt for the new one. On OK,
 * the explicit bindings are pushed, the worker is saved, its old correspondence rows are deleted
 * and the in-memory ones are saved again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Data.Utility;
using DRAROTEC.Windows;
using Properties = DRAROTEC.Touch.Resources.Properties;
using DRAROTEC.Media.Imaging;
using DRAROTEC.Touch.Windows.Controls.UserControls;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for OperaioWnd.xaml
    /// </summary>
    public partial class OperaioWnd : BaseWindow
    {
        /// <summary>
        /// Index of the terminal whose links are currently shown in the task and job lists. -1
        /// means none has been shown yet, so the first selection has nothing to store back.
        /// </summary>
        private Int32 m_iTerminaliPrevSelectedIndex;


        /// <summary>
        /// The same instance as App.ThisApp.OperaioSel. Edits made here are visible through the
        /// application object even before saving.
        /// </summary>
        private Operaio2 m_OPERAIO;
        /// <summary>
        /// Job list created on the first LoadCommesseDaLav call and reused afterwards. It backs
        /// LB_LAVORAZIONI and supplies the per-terminal job links.
        /// </summary>
        private Commesse m_CommesseDaLav;


        #region Properties

        /// <summary>
        /// Set in OnCmdBtnClick: true only when BTN_OK_ALTRO closed the dialog, false for BTN_OK.
        /// </summary>
        public bool IsOkAltroClicked { get; set; }
        /// <summary>
        /// Decides the initial role selection: the first combo entry for a new worker, otherwise
        /// the entry whose description matches the worker's saved one.
        /// </summary>
        public bool IsNuovoOperaio { get; set; }

        #endregion


        #region Constructors

        /// <summary>
        /// Any failed load sets HasErrorsOnInit, and the window closes at the end of the
        /// constructor. The step order matters: LoadCommesseDaLav must run before m_CommesseDaLav
        /// is used.
        /// </summary>
        public OperaioWnd(bool bIsNuovoOperaio)
            : base()
        {
            // Must come first, since every named control used below is created here.
            this.InitializeComponent();

            //---- Init
            this.m_iTerminaliPrevSelectedIndex = -1;

            this.IsOkAltroClicked = false;
            this.IsNuovoOperaio = bIsNuovoOperaio; //---- Creo un nuovo operaio

            // Sharing the selected worker means a new Operaio2 created below is also published to
            // the application.
            this.m_OPERAIO = App.ThisApp.OperaioSel;

            if (this.m_OPERAIO == null)
            {
                //---- Devo creare un nuovo operaio
                this.m_OPERAIO = new Operaio2(true);
                App.ThisApp.OperaioSel = this.m_OPERAIO;
            }


            //---- Leggo le configurazioni di differenziazione
            App.ThisApp.HandleData.LoadDifferenziazioneCorrente();


            //---- [STEP 1.ini] Carico le corrispondenze batch operaio-->Terminali e Attività
            if (App.ThisApp.HandleData.LoadCorrispondenze(this.m_OPERAIO.LavorazioniPerOperaioPerTerminale,
                                                                    CorrAssociazioneTypes.OPERAIO_LAVORAZIONI,
                                                                    string.Empty, this.m_OPERAIO.OpeKey.ToString(), string.Empty, base.ResultMessage))
            {
                // Runs only if the job links loaded, so HaCorrispondenze is set only when both the
                // job and the task correspondences were read.
                if (App.ThisApp.HandleData.LoadCorrispondenze(this.m_OPERAIO.MansioniPerOperaioPerTerminale,
                                                              CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA,
                                                              string.Empty, this.m_OPERAIO.OpeKey.ToString(), string.Empty, base.ResultMessage))
                {
                    this.m_OPERAIO.HaCorrispondenze = true;
                }
                else
                {
                    base.HasErrorsOnInit = true;
                }
            }
            else
            {
                base.HasErrorsOnInit = true;
            }


            // Bindings on the form read and write this worker.
            base.DataContext = this.m_OPERAIO;


            // Marks each terminal from the worker's correspondences before the terminal list is
            // bound.
            App.ThisApp.HandleData.Terminali.SetHaCorrispondenzeStatus(this.m_OPERAIO);

            this.LB_TERMINALI.SetBinding(ListBox.ItemsSourceProperty, new Binding { Source = App.ThisApp.HandleData.Terminali });

            // Passing null clears the link status on the tasks; the real status is applied per
            // terminal in LB_TERMINALI_SelectionChanged.
            App.ThisApp.HandleData.AttivitaOperaiList.SetHaCorrispondenzeStatus(null);
            this.LB_MANSIONI.SetBinding(ListBox.ItemsSourceProperty, new Binding { Source = App.ThisApp.HandleData.AttivitaOperaiList });
            //---- [STEP 1.fin]


            base.HasErrorsOnInit |= !this.LoadCommesseDaLav();
            // m_CommesseDaLav is non-null here because LoadCommesseDaLav creates it, even if the
            // load itself failed.
            this.m_CommesseDaLav.SetHaCorrispondenzeStatus(null);
            this.LB_LAVORAZIONI.SetBinding(ListBox.ItemsSourceProperty, new Binding { Source = this.m_CommesseDaLav });


            //---- Imposto il binding per la ComboBox della sel mansione
            this.CB_MANSIONE.SetBinding(ComboBox.ItemsSourceProperty, new Binding { Source = App.ThisApp.HandleData.AttivitaOperaiList });



            //---- [STEP 2.ini] Imposto la selezione su tab e terminali, mansione
            if (!App.ThisApp.HandleData.DifferenziazioneCorrente.IsDiffAnalitica)
            {
                //---- No Diff analitica : So tutto della dipendenza dal terminale ma non ho preso l'analitico
                this.TABCTL_OPERAIO.SelectedIndex = 0;
            }


            // Selecting index 0 fires LB_TERMINALI_SelectionChanged. With the previous index at
            // -1, it only builds the task and job lists for that terminal.
            if (this.LB_TERMINALI.Items.Count > 0)
            {
                this.LB_TERMINALI.SelectedIndex = 0;
            }

            if (this.IsNuovoOperaio)
            {
                // With an empty role list nothing is selected, and OK leaves the worker's role
                // fields unchanged.
                if (this.CB_MANSIONE.Items.Count > 0)
                {
                    this.CB_MANSIONE.SelectedIndex = 0;
                }
            }
            else
            {
                // If no entry has this description, the combo keeps no selection.
                this.SetCbAttOpeSelectedItem(this.m_OPERAIO.AttOpeDescr);
            }



            // These run after the selection above, so they replace the header texts the selection
            // handler wrote, showing APPSTR_SELEZ instead of the terminal description.
            this.TXTBLK_HEADER_MANS.SetText(Properties.Resources.APPLBL_TIT_MANSXOPE, Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, this.m_OPERAIO.OpeNome, Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, Properties.Resources.APPSTR_SELEZ);
            this.TXTBLK_HEADER_LAV.SetText(Properties.Resources.APPLBL_TIT_LAVXOPE, Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, this.m_OPERAIO.OpeNome, Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, Properties.Resources.APPSTR_SELEZ);
            //---- [STEP 2.fin]



            this.OURMESSAGEBOX.SetMainLayoutContainer(this.MAIN_LAYOUT_CONTAINER);

            // Both handlers are attached at window level and filter on OriginalSource, so they
            // catch clicks from any nested control.
            base.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(this.OnCmdBtnClick));
            // Registered with MouseLeftButtonUpEvent through OperaioWnd, which resolves to the
            // inherited UIElement event. Only the photo image reacts to it.
            base.AddHandler(OperaioWnd.MouseLeftButtonUpEvent, new RoutedEventHandler(this.OnMouseLBtnUpOpeFoto));


            // Clears the modified state after the constructor's own status changes. On OK,
            // HasModified then reflects only the user's edits to terminals.
            App.ThisApp.HandleData.Terminali.ResetModified();


            if (base.HasErrorsOnInit)
            {
                //---- Error during init
                this.Close();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the success flag of the load. The error number, row count and messages of this
        /// load go into locals and a fresh StringBuilder, so they are not shown to the user.
        /// </summary>
        private Boolean LoadCommesseDaLav()
        {
            if (this.m_CommesseDaLav == null)
            {
                string strDefaultOrderBy = string.Empty;
                // The default ordering is read only when the collection is first created; later
                // calls reload into the same collection.
                App.ThisApp.HandleData.LoadDefaultOrderCommesse(out strDefaultOrderBy);
                this.m_CommesseDaLav = new Commesse(strDefaultOrderBy);
            }

            Int32 iErrorNumber;
            Int32 iRowCount = 0;

            // Loads only jobs that have production codes, capped at
            // App.ThisApp.MaxRowLoadedResultSet rows.
            return App.ThisApp.HandleData.Load(LoadTypes.ONLY_WITH_COMMESSE_PRODUZIONI_CODES, 0, 0,
                                        this.m_CommesseDaLav, false,
                                        false, App.ThisApp.MaxRowLoadedResultSet, out iErrorNumber, out iRowCount,
                                        new StringBuilder(), true);
        }

        /// <summary>
        /// Copies the task and job links currently marked for one terminal into the worker, keyed
        /// by the terminal code. Callers pass bForzaResetCorr = true when the terminal's
        /// HaCorrispondenze is false. For example, an unticked terminal forces its links to be
        /// reset rather than stored.
        /// </summary>
        void MemCorrStatus(ref Terminale TERMINALE, Boolean bForzaResetCorr)
        {
            if (TERMINALE == null) { return; }

            this.m_OPERAIO.SetMansCorr(TERMINALE.TermCod.ToString(), App.ThisApp.HandleData.AttivitaOperaiList, bForzaResetCorr);
            this.m_OPERAIO.SetLavCorr(TERMINALE.TermCod.ToString(), this.m_CommesseDaLav, bForzaResetCorr);
        }

        /// <summary>
        /// The cast in the loop expects every combo item to be an AttivitaOperai. The first match
        /// by description wins.
        /// </summary>
        private void SetCbAttOpeSelectedItem(string strAttOpeSelez)
        {
            //---- Imposto la corretta selezione
            foreach (AttivitaOperai oATTOPE in this.CB_MANSIONE.Items)
            {
                if (oATTOPE.AttOpeDescr == strAttOpeSelez)
                {
                    this.CB_MANSIONE.SelectedItem = oATTOPE;
                    break;
                }
            }
        }

        /// <summary>
        /// Re-enables every disabled tab of TABCTL_OPERAIO and leaves enabled tabs as they are.
        /// </summary>
        private void DoTabItemEnabledWorkAround()
        {
            foreach (TabItem oTAB in this.TABCTL_OPERAIO.Items)
            {
                if (oTAB.IsEnabled == false)
                {
                    oTAB.IsEnabled = true;
                }
            }
        }

        #endregion


        #region Event Handlers

        private void OPERAIO_WINDOW_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a MainWnd owner passes on its zoom. With any other owner, the slider keeps its
            // XAML value and no transform is applied here.
            if (base.Owner is MainWnd)
            {
                MainWnd oMainWnd = (base.Owner as MainWnd);

                this.SLIDER_4SCALING.Value = oMainWnd.SLIDER_4SCALING.Value; //---- Imposto l'attuale scaling
                this.LayoutTransform = new ScaleTransform(this.SLIDER_4SCALING.Value, this.SLIDER_4SCALING.Value);
            }
        }

        /// <summary>
        /// Handles BTN_OK, BTN_OK_ALTRO and BTN_ANNULLA and ignores every other command button.
        /// BTN_ANNULLA is only marked handled; nothing is saved or set here. OK pushes the explicit
        /// bindings, saves, then sets DialogResult.
        /// </summary>
        void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if ((e.OriginalSource is OurCmdButton) == false) { return; }

            OurCmdButton OURBTN = (e.OriginalSource as OurCmdButton);

            if ((OURBTN.Name != "BTN_OK") && (OURBTN.Name != "BTN_ANNULLA") && (OURBTN.Name != "BTN_OK_ALTRO"))
            {
                return;
            }

            // Marked handled before any return, so these three buttons never bubble further up.
            e.Handled = true;


            if (OURBTN.Name == "BTN_ANNULLA") { return; }


            StringBuilder strbErrors = new StringBuilder();

            BindingExpression oBndExRes;

            // The dates are pushed first so their validation state is current when the checks
            // below read it.
            oBndExRes = this.DTPKR_DTNASC.GetBindingExpression(DatePicker.SelectedDateProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }
            oBndExRes = this.DTPKR_DTASSUNZIONE.GetBindingExpression(DatePicker.SelectedDateProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }



            // A date error switches to the tab holding the field and returns without saving. Focus
            // is set at ContextIdle priority, after the tab switch has been processed.
            if (Validation.GetHasError(this.DTPKR_DTNASC) == true)
            {
                this.TABCTL_OPERAIO.SelectedIndex = 0; //---- Tab Anagrafica
                this.DTPKR_DTNASC.Dispatcher.BeginInvoke(new Action(() =>
                {
                    FocusManager.SetFocusedElement(this, this.DTPKR_DTNASC);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);

                return;
            }

            if (Validation.GetHasError(this.DTPKR_DTASSUNZIONE) == true)
            {
                this.TABCTL_OPERAIO.SelectedIndex = 1; //---- Tab Lavoro
                this.DTPKR_DTASSUNZIONE.Dispatcher.BeginInvoke(new Action(() =>
                {
                    FocusManager.SetFocusedElement(this, this.DTPKR_DTASSUNZIONE);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);

                return;
            }

            // These fields are bound with an Explicit trigger, so their values reach the worker
            // only here and cancelling leaves them unchanged. The null checks let unbound fields pass.
            oBndExRes = this.TBOX_NOME.GetBindingExpression(TextBox.TextProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }
            oBndExRes = this.TBOX_INDI.GetBindingExpression(TextBox.TextProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }
            oBndExRes = this.TBOX_CITTA.GetBindingExpression(TextBox.TextProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }
            oBndExRes = this.TBOX_TEL.GetBindingExpression(TextBox.TextProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }
            oBndExRes = this.TBOX_CELL.GetBindingExpression(TextBox.TextProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }
            oBndExRes = this.TBOX_CF.GetBindingExpression(TextBox.TextProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }

            oBndExRes = this.TBOX_NFIGLI.GetBindingExpression(TextBox.TextProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }

            oBndExRes = this.TBOX_NFIGLI_ACARICO.GetBindingExpression(TextBox.TextProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }

            oBndExRes = this.CHK_CONIUGATO.GetBindingExpression(CheckBox.IsCheckedProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }

            oBndExRes = this.CHK_CONIUGE_ACARICO.GetBindingExpression(CheckBox.IsCheckedProperty);
            if (oBndExRes != null) { oBndExRes.UpdateSource(); }

            //---- CB_MANSIONE : Combobox --> non te windowsExtensionMethods
            AttivitaOperai oATTOPESEL = (this.CB_MANSIONE.SelectedItem as AttivitaOperai);
            // The combo is not bound to the worker, so its choice is copied by hand. With no
            // selection, the previous role stays.
            if (oATTOPESEL != null)
            {
                this.m_OPERAIO.AttOpeDescr = oATTOPESEL.AttOpeDescr;
                this.m_OPERAIO.AttOpeKey = oATTOPESEL.AttOpeKey;
            }

            Boolean bIsOK;

            //---- Procedo al salvataggio dell'utente
            bIsOK = App.ThisApp.HandleData.Save(this.m_OPERAIO, base.ResultMessage);

            //---- Salvo le informazioni delle corrispondenze del terminale selezionato (se necessario)
            if (bIsOK == true)
            {
                // Only the terminal being left is stored on a selection change. The terminal still
                // on screen is stored here so its edits are included in the save.
                Terminale oTERMSEL = (this.LB_TERMINALI.SelectedItem as Terminale);
                if (oTERMSEL != null)
                {
                    //---- Mem dello stato corr di TERM + MANS + LAV solo SE corr c'erano nel terminale prec select
                    this.MemCorrStatus(ref oTERMSEL, (oTERMSEL.HaCorrispondenze == false));
                }

                // Old rows are deleted by the worker's key as child for both association types.
                // The collections are then saved in full, so each save replaces the previous
                // links. &= keeps bIsOK false if either delete fails.
                bIsOK = App.ThisApp.HandleData.DeleteCorrId(DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.BY_CHILD_ID, CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA,
                                                                                        string.Empty, this.m_OPERAIO.OpeKey.ToString(), string.Empty),
                                                            base.ResultMessage);
                bIsOK &= App.ThisApp.HandleData.DeleteCorrId(DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.BY_CHILD_ID, CorrAssociazioneTypes.OPERAIO_DALTO_LAVORAZIONI,
                                                                                         string.Empty, this.m_OPERAIO.OpeKey.ToString(), string.Empty),
                                                             base.ResultMessage);

                // When the worker has no correspondences, the old rows are deleted and nothing new
                // is written.
                if ((bIsOK == true) && (this.m_OPERAIO.HaCorrispondenze == true))
                {
                    bIsOK = App.ThisApp.HandleData.Save(this.m_OPERAIO.MansioniPerOperaioPerTerminale, base.ResultMessage);
                    bIsOK &= App.ThisApp.HandleData.Save(this.m_OPERAIO.LavorazioniPerOperaioPerTerminale, base.ResultMessage);
                }
            }
            //---- Fine salvataggio


            //---- Post act
            if (bIsOK == true)
            {
                //---- Dialog Applicazione riavviata necessario
                if (App.ThisApp.HandleData.Terminali.HasModified() == true)
                {
                    //---- Dialog Applicazione riavviata necessario
                    base.ResultMessage.AppendLine()
                                      .Append(Properties.Resources.USRMSGTXT_RESTART_TF);
                }
            }
            else
            {
                // Adds a generic failure text only when no step has already written a message.
                if (base.ResultMessage.Length == 0)
                {
                    base.ResultMessage.Append(Properties.Resources.USRMSGTXT_MEM_FAILED);
                }
            }

            this.IsOkAltroClicked = false;
            if (OURBTN.Name == "BTN_OK_ALTRO") { this.IsOkAltroClicked = true; }
            // DialogResult is set to true whether or not saving succeeded, so failures are
            // reported through ResultMessage rather than through DialogResult.
            base.DialogResult = true;
        }

        /// <summary>
        /// Lets the user pick a photo by clicking IMG_OPEFOTO. The file's bytes and a thumbnail
        /// built from them (128 passed as the size) go into the worker.
        /// </summary>
        void OnMouseLBtnUpOpeFoto(object sender, RoutedEventArgs e)
        {
            if ((e.OriginalSource is Image) == false) { return; }

            Image IMG = (e.OriginalSource as Image);

            if (IMG.Name == "IMG_OPEFOTO")
            {
                Microsoft.Win32.OpenFileDialog dlgSelFoto = new Microsoft.Win32.OpenFileDialog();

                dlgSelFoto.Title = Properties.Resources.USRMSGTXT_SCEGLI_FOTO_OPE;
                dlgSelFoto.Filter = Properties.Resources.USRMSGTXT_FILTRI_FILE_BMPJPBPNGGIF;
                dlgSelFoto.FilterIndex = 1;

                dlgSelFoto.CheckFileExists = true;
                dlgSelFoto.CheckPathExists = true;

                dlgSelFoto.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

                // The file dialog returns a nullable bool. Cancelling returns here and leaves the
                // current photo.
                Boolean bDialogResult = dlgSelFoto.ShowDialog().Value;
                if (bDialogResult == false) { return; }

                try
                {
                    // If reading the bytes throws, the thumbnail is not built and the previous
                    // image stays. If the thumbnail step throws, OpeFotoData has already been
                    // replaced.
                    this.m_OPERAIO.OpeFotoData = ImageManager.GetImageBytesFromPath(dlgSelFoto.FileName, false);
                    this.m_OPERAIO.ItemImageSource = ImageManager.GetThumbnail(this.m_OPERAIO.OpeFotoData, 128);
                }
                catch (ImageManagerException im_oEx)
                {
                    StringBuilder strMessage = new StringBuilder();
                    // The exception's user message carries the file placeholder, which is replaced
                    // with the chosen path.
                    strMessage.Append(im_oEx.UserMessage.Replace(Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, dlgSelFoto.FileName));

                    this.OURMESSAGEBOX.Show(strMessage.ToString(), MessageBoxButton.OK);
                }
            }

        }//---- OnMouseLBtnUpOpeFoto
        
        private void OPERAIO_WINDOW_ContentRendered(object sender, EventArgs e)
        {
            // After the first render the window keeps the size it sized to. Later content changes,
            // such as rebuilt lists or new header texts, no longer resize it.
            this.SizeToContent = SizeToContent.Manual;
        }

        /// <summary>
        /// Stores the links of the terminal being left, then rebuilds the task and job lists for
        /// the new one. For example, moving from index 0 to 2 stores terminal 0 (forcing a reset if
        /// it is unticked) and sets the previous index to 2. Reselecting the same index stores
        /// nothing.
        /// </summary>
        private void LB_TERMINALI_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, and marking it handled keeps it from reaching enclosing
            // selectors such as TABCTL_OPERAIO.
            e.Handled = true;

            Terminale oTERMSEL = (this.LB_TERMINALI.SelectedItem as Terminale);
            if (oTERMSEL == null) { return; }

            //---- Mem dello stato corr di TERM + MANS + LAV solo SE corr c'erano nel terminale prec select
            if ((m_iTerminaliPrevSelectedIndex >= 0) && (m_iTerminaliPrevSelectedIndex != this.LB_TERMINALI.SelectedIndex))
            {
                // Assumes the item list has not shrunk since the index was recorded.
                Terminale oTERMPREVSEL = (this.LB_TERMINALI.Items[m_iTerminaliPrevSelectedIndex] as Terminale);
                this.MemCorrStatus(ref oTERMPREVSEL, (oTERMPREVSEL.HaCorrispondenze == false));
            }

            // Recorded before the lists are rebuilt, so the next change stores this terminal.
            m_iTerminaliPrevSelectedIndex = this.LB_TERMINALI.SelectedIndex;


            //---- Build Man+Lav x il nuovo terminale selezionato
            if (this.LB_MANSIONI != null)
            {
                //---- Reset listbox
                this.LB_MANSIONI.ItemsSource = new Collection<AttivitaOperai>();

                // The ItemsSource is swapped to an empty collection first. Link status is then set
                // for this worker and terminal, and the list is rebound in its new order.
                App.ThisApp.HandleData.AttivitaOperaiList.SetHaCorrispondenzeStatus(this.m_OPERAIO, oTERMSEL);

                //---- Build list
                this.LB_MANSIONI.ItemsSource = App.ThisApp.HandleData.GetMansioniOrderedByCorrStatus();
            }

            // The null checks let this handler run when these list boxes are not yet available.
            if (this.LB_LAVORAZIONI != null)
            {
                //---- Reset listbox
                this.LB_LAVORAZIONI.ItemsSource = new Collection<Commessa>();

                // The jobs follow the same steps as the tasks: clear, mark for this terminal,
                // rebind ordered by link status.
                this.m_CommesseDaLav.SetHaCorrispondenzeStatus(this.m_OPERAIO, oTERMSEL);

                //---- Build list
                this.LB_LAVORAZIONI.ItemsSource = App.ThisApp.HandleData.GetCommesseDaLavOrderedByCorrStatus(this.m_CommesseDaLav);
            }


            //---- [STEP 2.ini] Imposto Texts di Header
            this.TXTBLK_HEADER_MANS.SetText(Properties.Resources.APPLBL_TIT_MANSXOPE, Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, this.m_OPERAIO.OpeNome, Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, oTERMSEL.ItemDescr);
            // Both headers name the worker and the selected terminal through the two resource
            // placeholders.
            this.TXTBLK_HEADER_LAV.SetText(Properties.Resources.APPLBL_TIT_LAVXOPE, Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, this.m_OPERAIO.OpeNome, Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, oTERMSEL.ItemDescr);
            //---- [STEP 2.fin]
        }

        /// <summary>
        /// Ticks every terminal. MemCorrStatus and the OK handler then treat each one as having
        /// correspondences.
        /// </summary>
        private void BTN_SEL_ALL_TERM_Click(object sender, RoutedEventArgs e)
        {
            foreach (Terminale oITM in this.LB_TERMINALI.Items)
            {
                oITM.HaCorrispondenze = true;
            }
        }

        private void BTN_DESEL_ALL_TERM_Click(object sender, RoutedEventArgs e)
        {
            foreach (Terminale oITM in this.LB_TERMINALI.Items)
            {
                oITM.HaCorrispondenze = false;
            }
        }

        /// <summary>
        /// ListBox.SelectAll needs a multiple-selection mode on the list box.
        /// </summary>
        private void BTN_SEL_ALL_MANS_Click(object sender, RoutedEventArgs e)
        {
            this.LB_MANSIONI.SelectAll();
        }

        private void BTN_DESEL_ALL_MANS_Click(object sender, RoutedEventArgs e)
        {
            this.LB_MANSIONI.UnselectAll();
        }

        private void BTN_SEL_ALL_LAV_Click(object sender, RoutedEventArgs e)
        {
            this.LB_LAVORAZIONI.SelectAll();
        }

        private void BTN_DESEL_ALL_LAV_Click(object sender, RoutedEventArgs e)
        {
            this.LB_LAVORAZIONI.UnselectAll();
        }


        #endregion
    }
}
