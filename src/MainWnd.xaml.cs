using System;
using System.Linq;
using System.Text;
using System.Windows;                       // => RoutedEventArgs, MessageBox..., MessageBoxButton, MessageBoxResult
using System.Windows.Controls;              // => Image, Slider
using System.Windows.Media;                 // => Brushes
using System.Windows.Navigation;            // => LoadCompletedEventArgs
using System.Windows.Input;                 // => MouseButtonEventArgs
using System.Windows.Threading;             // => DispatcherTimer
using System.Windows.Media.Effects;         // => BlurEffect
using System.ComponentModel;                // => CancelEventArg
using System.Reflection;

using System.IO;                            // => File.

using DRAROTEC.Common.Sys;                     // => ExceptionsLogManager
using DRAROTEC.Touch.Data;                     // => Utility
using DRAROTEC.Touch.Windows;                  // => MainWnd
using DRAROTEC.Touch.Windows.Controls.UserControls;    // => OurCmdButton

using System.Windows.Controls.Primitives;   // Rovescia

using System.Collections.ObjectModel;       // Data grid 

using DRAROTEC.Windows;

using WandCommonView;                       // => OpzioniFotoWindow

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for MainWnd.xaml
    /// </summary>
    public partial class MainWnd : Window   // => System.Windows.Window
    {
        #region Private opacity/image handling objects
        private enum StatoMenu { LOCK, UNLOCK };
        #endregion
        #region Private/public data
        // Riferimenti a percorsi di namespace con cui inizializzo subito le risorse "Frames" per la navigazione dei pseudo-sub-menu

        private StringBuilder            m_sbResMsg = new StringBuilder();

        private BlurEffect               m_blurEffect = new BlurEffect();

        // Indicatori di caricamento pagina sistemati a true nella funzione "OnCmdLnkClick"
        // e controllati in "WORKING_FRAME_LoadCompleted" per chiamare il refresh del frame medesimo.
        private bool Is_WORKING_FRAME_4Operai_ToRefresh = false;
        private bool Is_WORKING_FRAME_4Mansioni_ToRefresh = false;
        private bool Is_WORKING_FRAME_4Reparti_ToRefresh = false;
        private bool Is_WORKING_FRAME_4TipoLav_ToRefresh = false;
        private bool Is_WORKING_FRAME_4RisorseI40_ToRefresh = false;
        private bool Is_WORKING_FRAME_4UnitaDiMisura_ToRefresh = false;
        private bool Is_WORKING_FRAME_4Lavorazioni_ToRefresh = false;
        private bool Is_WORKING_FRAME_ToRefresh = false;
        #endregion
        #region Test nuovo menu
        Uri  m_uriMenuUtility                   = new Uri("Pages/MenuUtility.xaml", UriKind.Relative);
        Uri  m_uriMenuConfigTF                  = new Uri("Pages/MenuConfigTF.xaml", UriKind.Relative);
        Uri  m_uriMenuConfigAllTF               = new Uri("Pages/MenuConfigAllTF.xaml", UriKind.Relative);
        Uri  m_uriMenuMansioni                  = new Uri("Pages/MenuMansioni.xaml", UriKind.Relative);
        Uri  m_uriMenuOperai                    = new Uri("Pages/MenuOperai.xaml", UriKind.Relative);
        Uri  m_uriMenuLavorazioni               = new Uri("Pages/MenuLavorazioni.xaml", UriKind.Relative);
        Uri  m_uriPageReparti                   = new Uri("Pages/PageReparti.xaml", UriKind.Relative);
        Uri  m_uriPageTipologieLav              = new Uri("Pages/PageTipologieLav.xaml", UriKind.Relative);
        Uri  m_uriPageRisorseI40                = new Uri("Pages/PageRisorseI40.xaml", UriKind.Relative);
        Uri  m_uriPageUnitaDiMisure             = new Uri("Pages/PageUnitaDiMisure.xaml", UriKind.Relative);
        Uri  m_uriPageEnumTF                    = new Uri("Pages/PageEnumTF.xaml", UriKind.Relative);
        Uri  m_uriPageOperai                    = new Uri("Pages/PageOperai.xaml", UriKind.Relative);
        Uri  m_uriPageMansioni                  = new Uri("Pages/PageMansioni.xaml", UriKind.Relative);
        Uri  m_uriPageLavorazioni               = new Uri("Pages/PageLavorazioni.xaml", UriKind.Relative);
        Uri  m_uriPageDatabases                 = new Uri("Pages/PageDatabases.xaml", UriKind.Relative);
        Uri  m_uriPageOptions                   = new Uri("Pages/PageOptions.xaml", UriKind.Relative);
        Uri  m_uriPageSkins                     = new Uri("Pages/PageSkin.xaml", UriKind.Relative);
        Uri  m_uriPageAbilitaBtnEntUsc          = new Uri("Pages/PageAbilitaBtnEntUsc.xaml", UriKind.Relative);
        Uri  m_uriPageAbilitaTimerOperaz        = new Uri("Pages/PageAbilitaTimerOp.xaml", UriKind.Relative);
        Uri  m_uriPageSceltaDifferenziazioni    = new Uri("Pages/PageSceltaDifferenziazioni.xaml", UriKind.Relative);
        Uri  m_uriPageDurataTimerOperaz         = new Uri("Pages/PageDurataTimerOp.xaml", UriKind.Relative);
        Uri  m_uriPageAbilitaVisStatoAttOpe     = new Uri("Pages/PageAbilitaVisStatoAttOpe.xaml", UriKind.Relative);
        Uri  m_uriPageOrdinamenti               = new Uri("Pages/PageOrdinamenti.xaml", UriKind.Relative);
        Uri  m_uriPageAddVociSchedaLav          = new Uri("Pages/PageAbilitaAddVociSchedaLav.xaml", UriKind.Relative);
        Uri  m_uriPageVisFoto                   = new Uri("Pages/PageAbilitaVisFoto.xaml", UriKind.Relative);
        Uri  m_uriPageSentPSrvrName             = new Uri("Pages/PageSentPSrvrName.xaml", UriKind.Relative);
        Uri  m_uriPageModalitaOperativa         = new Uri("Pages/PageModalitaOperativa.xaml", UriKind.Relative);
        Uri  m_uriPageTimbrature                = new Uri("Pages/PageTimbrature.xaml", UriKind.Relative);
        Uri  m_uriPageAbilitaCompleted          = new Uri("Pages/PageAbilitaCompleted.xaml", UriKind.Relative);
        Uri  m_uriPageTurni24OrePredef          = new Uri("Pages/PageAbilitaTurni24Ore.xaml", UriKind.Relative);
        Uri  m_uriPageIndustria40               = new Uri("Pages/PageAbilitaIndustria40.xaml", UriKind.Relative);
        #endregion
        #region Costruttore & inizializzazioni particolari
        public MainWnd()
        {
            InitializeComponent();

            this.SLIDER_4SCALING.MouseDoubleClick += RestoreScalingFactor;

            this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
            this.AddHandler(OurCmdLink.CmdLnkClickEvent, new RoutedEventHandler(OnCmdLnkClick));

            this.m_DTimerDiServizio.Tick += OnTimerDiServizioTick;
            this.m_DTimerProtezione.Tick += OnTimerProtezioneTick;

            this.SLIDER_4SCALING.Value = App.ThisApp.ScalingFactor;

            this.OURMESSAGEBOX.SetMainLayoutContainer(MAIN_LAYOUT_CONTAINER);

            //  Set main root effect parameters.
            m_blurEffect.Radius = 0;
            this.LAYOUT_ROOT.Effect = m_blurEffect;

            this.m_sbResMsg = new StringBuilder();

        #region Test nuovo menu
            this.FRAME_MENU_UTILITY.NavigationService.Navigate(m_uriMenuUtility);
            this.FRAME_MENU_TF.NavigationService.Navigate(m_uriMenuConfigTF);
            this.FRAME_MENU_ALLTF.NavigationService.Navigate(m_uriMenuConfigAllTF);
            this.FRAME_MENU_MANS.NavigationService.Navigate(m_uriMenuMansioni);
            this.FRAME_MENU_OPE.NavigationService.Navigate(m_uriMenuOperai);
            this.FRAME_MENU_LAV.NavigationService.Navigate(m_uriMenuLavorazioni);
        #endregion
        }
        private void ResetDbMenuItems()
        {
            // Sets Opacity to 0 (reset del testo) ed invalida le actions su questi items di menu.
            this.IMG_MANSIONI.Opacity = 0d;
            this.IMG_MANSIONI.ToolTip = "";
            this.IMG_OPERAI.Opacity = 0d;
            this.IMG_OPERAI.ToolTip = "";
            this.IMG_LAVORI.Opacity = 0d;
            this.IMG_LAVORI.ToolTip = "";
        }
        #endregion
        #region Private utility methods
        private DispatcherTimer m_DTimerDiServizio = new DispatcherTimer();
        private void StartTimerDiServizio()
        {
            // Clear.
            if (this.m_DTimerDiServizio.IsEnabled)
            {
                this.m_DTimerDiServizio.Stop();
            }
            // Setup tip
            this.m_DTimerDiServizio.Interval = TimeSpan.FromMilliseconds(22000);
            this.m_DTimerDiServizio.Start();
        }
        private DispatcherTimer m_DTimerProtezione = new DispatcherTimer();
        private bool CheckAndStartTimerProt()
        {
            if (!App.ThisApp.CanRun())
            {
                this.m_DTimerProtezione.Interval = TimeSpan.FromMilliseconds(Mathematics.Utils.GetRandomVal(10000));
                this.m_DTimerProtezione.Start();
                return true;
            }
            return false;
        }
        private void SetMenuVisibilityDepOnLockState()
        {
            if ((IMG_UTILITY.Tag.Equals(StatoMenu.UNLOCK)) && (IMG_CONFIG_TF.Tag.Equals(StatoMenu.UNLOCK)) && (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.UNLOCK)) &&
                (IMG_MANSIONI.Tag.Equals(StatoMenu.UNLOCK)) && (IMG_OPERAI.Tag.Equals(StatoMenu.UNLOCK)) && (IMG_LAVORI.Tag.Equals(StatoMenu.UNLOCK)))
            {
                // ALL UNLOCKED ==> 
                SetAllMainMenuImgOpacity(1d); // Ripristina ad 100% (l'opacita' potrebbe essere stata cambiata nel mentre).
                IMG_UTILITY.IsEnabled = true;
                IMG_CONFIG_TF.IsEnabled = true;
                IMG_CONFIG_ALLTF.IsEnabled = true;
                IMG_MANSIONI.IsEnabled = true;
                IMG_OPERAI.IsEnabled = true;
                IMG_LAVORI.IsEnabled = true;
            }
            else
            {
                if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) || (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) ||
                    (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
                {
                    IMG_CONFIG_TF.IsEnabled = false;
                    IMG_CONFIG_TF.Opacity = 0.5d;
                }
                if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) ||
                    (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
                {
                    IMG_CONFIG_ALLTF.IsEnabled = false;
                    IMG_CONFIG_ALLTF.Opacity = 0.5d;
                }
                if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) ||
                    (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
                {
                    // L'opacit deve essere sistemata in base al tipo di database usato.
                    IMG_MANSIONI.IsEnabled = false;
                    IMG_MANSIONI.Opacity = (CanUseOltreDb()) ? 0.5d : 0d;
                }
                if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) ||
                    (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
                {
                    // L'opacit deve essere sistemata in base al tipo di database usato.
                    IMG_OPERAI.IsEnabled = false;
                    IMG_OPERAI.Opacity = (CanUseOltreDb()) ? 0.5d : 0d;
                }
                if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) ||
                    (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) || (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)))
                {
                    // L'opacit deve essere sistemata in base al tipo di database usato.
                    IMG_LAVORI.IsEnabled = false;
                    IMG_LAVORI.Opacity = (CanUseOltreDb()) ? 0.5d : 0d;
                }
                if ((IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) || (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) ||
                    (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
                {
                    IMG_UTILITY.IsEnabled = false;
                    IMG_UTILITY.Opacity = 0.5d;
                }
            }
        }
        /// <summary>
        /// Attiva/Disattiva la pressione degli items del main menu (Nuova versione per TouchFlowManager).
        /// </summary>
        /// <param name="bEnable"></param>
        private void EnableMainMenu(bool bEnable)
        {
            if (bEnable)
            {
                this.SetAllMainMenuImgOpacity(1d);                  // Set final mouse over opacity all main screen image menu items.
                this.UnLockAllMainMenu();                           // Reset sel state all main screen image menu items.
            }
            IMG_UTILITY.IsEnabled = bEnable;
            IMG_CONFIG_TF.IsEnabled = bEnable;
            IMG_CONFIG_ALLTF.IsEnabled = bEnable;
            IMG_MANSIONI.IsEnabled = bEnable;
            IMG_OPERAI.IsEnabled = bEnable;
            IMG_LAVORI.IsEnabled = bEnable;

            //  Non serve se e' grigio.
            IMG_UTILITY.Visibility = (bEnable) ? Visibility.Visible : Visibility.Collapsed;
            IMG_CONFIG_TF.Visibility = (bEnable) ? Visibility.Visible : Visibility.Collapsed;
            IMG_CONFIG_ALLTF.Visibility = (bEnable) ? Visibility.Visible : Visibility.Collapsed;
            // L'opacit deve essere sistemata in base al tipo di database usato.
            if (CanUseOltreDb())
            {
                IMG_MANSIONI.Visibility = (bEnable) ? Visibility.Visible : Visibility.Collapsed;
                IMG_OPERAI.Visibility = (bEnable) ? Visibility.Visible : Visibility.Collapsed;
                IMG_LAVORI.Visibility = (bEnable) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        private void SetAllMainMenuImgOpacity(double dOpacityValue)
        {
            this.IMG_UTILITY.Opacity = dOpacityValue;
            this.IMG_CONFIG_TF.Opacity = dOpacityValue;
            this.IMG_CONFIG_ALLTF.Opacity = dOpacityValue;
            this.IMG_MANSIONI.Opacity = (CanUseOltreDb()) ? dOpacityValue : 0d;    // L'opacit deve essere sistemata in base al tipo di database usato.
            this.IMG_OPERAI.Opacity = (CanUseOltreDb()) ? dOpacityValue : 0d;      // L'opacit deve essere sistemata in base al tipo di database usato.
            this.IMG_LAVORI.Opacity = (CanUseOltreDb()) ? dOpacityValue : 0d;      // L'opacit deve essere sistemata in base al tipo di database usato.
        }
        private void UnLockAllMainMenu()
        {
            {
                this.IMG_UTILITY.Tag = StatoMenu.UNLOCK;
                this.IMG_CONFIG_TF.Tag = StatoMenu.UNLOCK;
                this.IMG_CONFIG_ALLTF.Tag = StatoMenu.UNLOCK;
                this.IMG_MANSIONI.Tag = StatoMenu.UNLOCK;
                this.IMG_OPERAI.Tag = StatoMenu.UNLOCK;
                this.IMG_LAVORI.Tag = StatoMenu.UNLOCK;
            }
        }
        private void ElabLockUnlockMainMenuState(object sender, MouseButtonEventArgs e)
        {
            bool bSetHandled = (e != null);
            if (!CanUseOltreDb())
            {
                if (bSetHandled) { e.Handled = true; }
                return;     // Solo menu di configurazione touch consentita.
            }
            Image img = sender as Image;
            if (img != null)
            {
                if ((img.Tag.Equals(StatoMenu.LOCK)) && (bSetHandled)) // Fa in modo che il sottomenu relativo non sia piu' visibile 
                {                                                      // in attesa della fine della operazione richiesta.
                                                                       // Perde definitivamente lo stato di invibile se era stato reso visibile solo dall'evento OnMouseOver.
                    if ((WORKING_FRAME.Visibility == System.Windows.Visibility.Visible))
                    {
                        // Attivo il relativo sub menu (resto in attesa della fine della operazione richiesta).
                        EnableWorkingFrame(false);
                        if (img.Equals(IMG_UTILITY))
                        {
                            FRAME_MENU_UTILITY.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if (img.Equals(IMG_CONFIG_TF))
                        {
                            FRAME_MENU_TF.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if (img.Equals(IMG_CONFIG_ALLTF))
                        {
                            FRAME_MENU_ALLTF.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if (img.Equals(IMG_MANSIONI))
                        {
                            FRAME_MENU_MANS.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if (img.Equals(IMG_OPERAI))
                        {
                            FRAME_MENU_OPE.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if (img.Equals(IMG_LAVORI))
                        {
                            FRAME_MENU_LAV.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    // Metto scelto questo oggetto menu.
                    img.Tag = StatoMenu.UNLOCK;
                }
                else
                {
                    // Metto scelto nessun oggetto menu.
                    img.Tag = StatoMenu.LOCK;
                }
            }
            SetMenuVisibilityDepOnLockState();
            if (bSetHandled) { e.Handled = true; }
        }
        private void EnableWorkingFrame(bool bEnable)
        {
            WORKING_FRAME.Visibility = (bEnable) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        private void EnableSubMenuFrames(bool bEnable)
        {
            FRAME_MENU_UTILITY.Visibility = (bEnable) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            FRAME_MENU_TF.Visibility = (bEnable) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            FRAME_MENU_ALLTF.Visibility = (bEnable) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            FRAME_MENU_MANS.Visibility = (bEnable) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            FRAME_MENU_OPE.Visibility = (bEnable) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            FRAME_MENU_LAV.Visibility = (bEnable) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        private bool CanUseOltreDb()
        {
            return (App.ThisApp.HandleDb.StatoOltreDb == StatiDb.ON_SERVICE || App.ThisApp.HandleDb.StatoOltreDb == StatiDb.UNINITIALIZED);
        }
        #endregion
        #region Public blurring / lock methods
        public void Blur()
        {
            m_blurEffect.KernelType = KernelType.Gaussian;
            m_blurEffect.RenderingBias = RenderingBias.Performance;
            m_blurEffect.Radius = 75d;
            LAYOUT_ROOT.IsEnabled = false;
        }
        public void UnBlur(bool bEnableMainMenu)
        {
            m_blurEffect.Radius = 0d;
            LAYOUT_ROOT.IsEnabled = true;
        }
        #region Lock/Unlock methods
        public MessageBoxResult OurMessageBox(string strTesto, MessageBoxButton btnBottoniDaUsare)
        {
            return OURMESSAGEBOX.Show(strTesto, btnBottoniDaUsare);
        }
        public MessageBoxResult OurWaitMessageBox(string strTesto, bool bON)
        {
            if (!bON)
            {
                OURMESSAGEBOX.Hide();
                Mouse.OverrideCursor = null;
                return MessageBoxResult.Cancel;
            }
            else
            {
                MessageBoxButton btnBottoniDaUsare = (MessageBoxButton)(-1);
                this.OurMessageBox(strTesto, btnBottoniDaUsare);
                Mouse.OverrideCursor = Cursors.Wait;
                WindowsUtility.AllowUIToUpdate();
                return MessageBoxResult.None;
            }
        }
        public bool? LockCommessaSel(Commessa COMMESSA, bool bDoLockPratica = true, bool bDoLockVeicolo = true, bool bDoLockCliente = true)
        {
            StringBuilder Messages = new StringBuilder();
            bool? bLockPerformed = Touch.Data.BLL.Instance.Lock(COMMESSA, bDoLockPratica, bDoLockVeicolo, bDoLockCliente, Messages);

            if (bLockPerformed == false)
            {
                this.OurMessageBox(
                    string.Format("{0}{1}", Messages.ToString().ToHTMLColoredLabel(App.ThisApp.MsgBoxTextColorName), COMMESSA.LockInfos.GetLockInfoHtmlText(App.ThisApp.InfoLabelColorName, App.ThisApp.InfoTextColorName)),
                    MessageBoxButton.OK);
            }
            else if (bLockPerformed == null)
            {
                this.OurMessageBox(
                    Messages.ToString(),
                    MessageBoxButton.OK);
                COMMESSA.IsLockedByAnotherUser = true;
            }
            return bLockPerformed;
        }
        #endregion
        /// <summary>
        /// Funzione di accesso a SchdaLavori.
        /// </summary>
        /// <param name="COMMESSA_SEL"></param>
        public void ElabSchedaLavori(Commessa COMMESSA_SEL)
        {
            StringBuilder Messages = new StringBuilder();
            LockCommessaSel(COMMESSA_SEL, true, true, false);
            bool? bReloadEseguito;
            bool bIsLockedVeicoloLocalUtente = !((COMMESSA_SEL.IsLockedPraticaByAnotherUser) || ((COMMESSA_SEL.IsLockedVeicoloByAnotherUser)));
            if ((bReloadEseguito = App.ThisApp.HandleData.ReLoadCommessa(COMMESSA_SEL, Messages)) == false)
            {
                COMMESSA_SEL.IsDeleted = true;
                bIsLockedVeicoloLocalUtente = false;
            }
            if (bReloadEseguito == true)
            {
                SchedaLavoriWnd schedaLavoriWnd =
                    new SchedaLavoriWnd(App.ThisApp.HandleData, COMMESSA_SEL,
                        bIsLockedVeicoloLocalUtente,
                        App.ThisApp.ScalingFactor, true, false, false);
                schedaLavoriWnd.Owner = App.ThisAppMainWnd;
                App.ThisAppMainWnd.Blur();
                schedaLavoriWnd.ShowDialog();
                App.ThisAppMainWnd.UnBlur(false);
                if (schedaLavoriWnd.GetResMsg().Length > 0)
                {
                    App.ThisAppMainWnd.OurMessageBox(schedaLavoriWnd.GetResMsg().ToString(), MessageBoxButton.OK);
                }
                if (schedaLavoriWnd.DialogResult == true)
                {
                    bool bRealyDelVoci = false;
                    if (schedaLavoriWnd.Commessa.SchedaLavori.VociSchedaLavori.HasVociDeleted())
                    {
                        bRealyDelVoci = (App.ThisAppMainWnd.OurMessageBox(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_DEL_VOCI, MessageBoxButton.YesNo) ==
                                        MessageBoxResult.Yes);
                    }
                    if ((bRealyDelVoci) || (schedaLavoriWnd.Commessa.SchedaLavori.IsModified) ||
                        (schedaLavoriWnd.Commessa.SchedaLavori.VociSchedaLavori.HasVociNewOrModified()))
                    {
                        schedaLavoriWnd.Commessa.SchedaLavori.IsModified = false;
                        bool bAllSaveOk = true;
                        if (schedaLavoriWnd.Commessa.Veicolo.IsModified)
                        {
                            bAllSaveOk = App.ThisApp.HandleData.UpdateVeicolo(schedaLavoriWnd.Commessa.Veicolo, Messages);
                        }
                        bAllSaveOk &= App.ThisApp.HandleData.SaveVociSchedaLavori(schedaLavoriWnd.Commessa, bRealyDelVoci, Messages);   // Salvataggio
                        // Richiede il ricalcolo alla prossima operazione, etc.
                        bAllSaveOk &= App.ThisApp.HandleData.UpdateStatoRicalcoloSchedaLavori(schedaLavoriWnd.Commessa, Messages);
                        if ((!bAllSaveOk) && (Messages.Length == 0))
                        {
                            Messages.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED);
                        }
                    }
                }
            }
            if (Messages.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(Messages.ToString(), MessageBoxButton.OK);
            }
            Touch.Data.BLL.Instance.Unlock(COMMESSA_SEL);
        }
        #endregion
        #region Event overrides
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            // Esegue operazioni preliminari sui database: Create o Drop facoltativo, 
            // sempre Lock e SetUp se non gia' preesistenti. Torna true se all OK altrimenti false.
            bool bPreliminariOk = App.ThisApp.OperazioniPreliminariSuiDb(this.m_sbResMsg);

            App.ThisApp.CloseFakeWindow();
#if !DEBUG
            try
            {
                App.ThisApp.DoProt(this.m_sbResMsg, true);
            }
            catch (FileNotFoundException ex)
            {
                ExceptionsLogManager.WriteLog(ex, Assembly.GetCallingAssembly().FullName, null);
            }
            if (CheckAndStartTimerProt())
            {
                return;             // ************* EXIT FROM THIS FUNCTION.
            }
#endif
            if (this.m_sbResMsg.Length > 0)
            {
                this.OurMessageBox(this.m_sbResMsg.ToString(), MessageBoxButton.OK);
            }

            if (!bPreliminariOk)
            {
                this.Close();
                return;             // ************* EXIT FROM THIS FUNCTION.
            }

            // Scadenzario
            App.ThisApp.SendClientInformations();

            // Deos make visible main menu items (me fare INVIS)/
            TXTBLK_TIPS_USO_MENU.Visibility = Visibility.Visible;

            // Start timer ausiliario.
            this.StartTimerDiServizio();

            // Enable all items in the main menu.
            this.UnLockAllMainMenu();
            SetMenuVisibilityDepOnLockState();

            // Reset  stato menu db.
            if (!CanUseOltreDb())
            {
                this.ResetDbMenuItems();
            }
        }
        private void MAIN_WINDOW_Closing(object sender, CancelEventArgs e)
        {
            // Mandare messaggio
            if ((Touch.Data.BLL.Instance.Tasks.Any()) && (MessageBox.Show(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_WARN_APP_CLOSING_WHILE_TASKS_RUN,
                    App.ThisApp.AssemblyProduct, MessageBoxButton.YesNo) == MessageBoxResult.No))
            {
                e.Cancel = true;
            }
        }
        private void OnTimerProtezioneTick(object sender, EventArgs e)
        {
            if (sender is DispatcherTimer)
            {
                App.ThisApp.DisplayProtMessage();
                (sender as DispatcherTimer).Stop();
                Application.Current.Shutdown(1);
            }
        }
        private void OnTimerDiServizioTick(object sender, EventArgs e)
        {
            // Stop after first fire.
            if (sender is DispatcherTimer)
            {
                (sender as DispatcherTimer).Stop();
            }
            // Make invisible image and tip relative to db aggregati functions.
            TXTBLK_TIPS_USO_MENU.Visibility = Visibility.Collapsed;
        }
        #endregion
        private void RestoreScalingFactor(object sender, MouseButtonEventArgs args)
        {
            if (sender is Slider)
            {
                (sender as Slider).Value = 1d;
            }
        }
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                this.SLIDER_4SCALING.Value += (args.Delta > 0) ? 0.0250d : -0.0250d;
            }
        }
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);

            if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (args.MiddleButton == MouseButtonState.Pressed)
                {
                    this.RestoreScalingFactor(this.SLIDER_4SCALING, args);
                }
            }
        }
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDoubleClick(args);

            if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                App.ThisApp.SaveScalingFactor(true);
            }
        }
        /// <summary>
        /// Only command buttons in pages of  working frame  will generate this event (devono essere gestiti in questo handler).
        /// NOTA: EventArgs e OriginalSource ==> https://msdn.microsoft.com/de-de/library/system.windows.eventargs(v=vs.110,d=hv.2).aspx
        /// From topic:     Inheritance Hierarchy   - System.Object
        ///                                           System.EventArgs
        ///                                            - System.Web.UI.WebPartConnectionsCanceledEventArgs        <====== !!! Funziona con  "...CanceledEventArgs" !!!
        ///                                            - System.Web.UI.WebPartConnectionsConnectedEventArgs   
        ///                                            - System.Web.UI.WebPartConnectionsConnectingEventArgs   
        ///                                            - System.Web.UI.WebPartConnectionsDisconnectedEventArgs   
        ///                                            - System.Web.UI.WebPartConnectionsEventArgs   
        ///                                            - System.Windows.CanExecuteRoutedEventArgs                  
        ///                                              - System.Windows.ExecutedRoutedEventArgs               
        ///                                            - System.Windows.RoutedEventArgs                            <====== !!! Funziona con  "...EventArgs" !!!
        ///                                              - System.Windows.Input.StylusButtonEventArgs
        ///                                            - System.Workflow.ComponentModel.ConditionalEventArgs
        /// </summary>
        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is OurCmdButton))
            {
                return;                     // ************* EXIT FROM THIS FUNCTION.
            }
            OurCmdButton BtnCmd = e.OriginalSource as OurCmdButton;
            if (BtnCmd.Name == "BTN_REFRESH")
            {
                this.m_sbResMsg.Length = 0;
                e.Handled = true;
                if (BtnCmd.Tag != null)
                {
                    if (BtnCmd.Tag.ToString() == "RELOAD_MANS")
                    {
                        App.ThisApp.HandleData.LoadAllMansioni(this.m_sbResMsg);
                    }
                    else if (BtnCmd.Tag.ToString() == "RELOAD_OPERAI")
                    {
                        App.ThisApp.HandleData.LoadOperai(LoadTypes.ALL, "", App.ThisApp.IsModalitaOperativaEsterna, this.m_sbResMsg);
                    }
                    else if (BtnCmd.Tag.ToString() == "RELOAD_RISORSE_I40")
                    {
                        App.ThisApp.HandleData.LoadRisorseI40(this.m_sbResMsg, true);
                    }
                    else if (BtnCmd.Tag.ToString() == "RELOAD_UNITA_DI_MISURA")
                    {
                        App.ThisApp.HandleData.LoadUnitaDiMisure(this.m_sbResMsg);
                    }
                }
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.Refresh();
                if (this.m_sbResMsg.Length > 0)
                {
                    this.OurMessageBox(this.m_sbResMsg.ToString(), MessageBoxButton.OK);
                }
                return;                 // ************* EXIT FROM THIS FUNCTION.
            }
            this.EnableMainMenu(true);
            if (BtnCmd.Name == "BTN_BACK_LAVORAZIONI")
            {
                EnableWorkingFrame(false);
                FRAME_MENU_LAV.Visibility = Visibility.Visible;
            }
            else if (BtnCmd.Name == "BTN_BACK_OPERAI")
            {
                EnableWorkingFrame(false);
                FRAME_MENU_OPE.Visibility = Visibility.Visible;
            }
            else if ((BtnCmd.Name == "BTN_BACK_TF") || (BtnCmd.Name == "BTN_BACK_REPARTI") || (BtnCmd.Name == "BTN_BACK_TIPOLAV") ||
                     (BtnCmd.Name == "BTN_BACK_UNITA_DI_MISURE") || (BtnCmd.Name == "BTN_BACK_RISORSE_I40"))
            {
                EnableWorkingFrame(false);
                FRAME_MENU_TF.Visibility = Visibility.Visible;
            }
            else if(BtnCmd.Name == "BTN_BACK_MANSIONI")
            {
                EnableWorkingFrame(false);
                FRAME_MENU_MANS.Visibility = Visibility.Visible;
            }
            else if ((BtnCmd.Name == "BTN_BACK_TERMINALI") || (BtnCmd.Name == "BTN_DURATA_TIMER_OK"))
            {
                EnableWorkingFrame(false);
                FRAME_MENU_ALLTF.Visibility = Visibility.Visible;
            }

        }
        private void OnCmdLnkClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is OurCmdLink))
            {
                return;                     // ************* EXIT FROM THIS FUNCTION.
            }
            OurCmdLink CmdBtn = e.OriginalSource as OurCmdLink;
            if (CmdBtn.Id == "APRI_LAV")
            {
                #region Codice con WindowWnd di LavorazioneWnd
                this.ElabLockUnlockMainMenuState(this.IMG_LAVORI, null);
                LavorazioneWnd lavoraz;
                do
                {
                    App.ThisApp.CommessaSel = null;
                    lavoraz = new LavorazioneWnd(true);
                    if (!lavoraz.HasErrorsOnInit)
                    {
                        lavoraz.Owner = this;
                        Blur();
                        lavoraz.ShowDialog();
                        UnBlur(true);
                    }
                    if (lavoraz.DialogResult.HasValue)
                    {
                        if (lavoraz.DialogResult.Value)
                        {
                            this.Is_WORKING_FRAME_4Lavorazioni_ToRefresh = true;
                        }
                    }
                    if (lavoraz.HasMessages)
                    {
                        this.OurMessageBox(lavoraz.Messages, MessageBoxButton.OK);
                    }
                } while (lavoraz.IsOkAltraClicked);
                #endregion
            }
            else if (CmdBtn.Id == "INS_OPE")
            {
                #region Codice con WindowWnd di OperaioWnd
                this.ElabLockUnlockMainMenuState(this.IMG_OPERAI, null);
                OperaioWnd operaio;
                do
                {
                    App.ThisApp.OperaioSel = null;
                    operaio = new OperaioWnd(true);
                    if (!operaio.HasErrorsOnInit)
                    {
                        operaio.Owner = this;
                        Blur();
                        operaio.ShowDialog();
                        UnBlur(true);
                    }
                    if (operaio.DialogResult.HasValue)
                    {
                        if (operaio.DialogResult.Value)
                        {
                            this.Is_WORKING_FRAME_4Operai_ToRefresh = true;
                            App.ThisApp.HandleData.OperaiList.Add(App.ThisApp.OperaioSel);
                        }
                    }
                    if (operaio.HasMessages)
                    {
                        this.OurMessageBox(operaio.Messages, MessageBoxButton.OK);
                    }
                } while (operaio.IsOkAltroClicked);
                #endregion
            }
            else if (CmdBtn.Id == "INS_MANS")
            {
                #region Codice con WindowWnd di MansioneWnd
                this.ElabLockUnlockMainMenuState(this.IMG_MANSIONI, null);
                MansioneWnd mansione;
                do
                {
                    App.ThisApp.MansioneSel = null;
                    mansione = new MansioneWnd(true);
                    if (!mansione.HasErrorsOnInit)
                    {
                        mansione.Owner = this;
                        Blur();
                        mansione.ShowDialog();
                        UnBlur(true);
                    }
                    if (mansione.DialogResult.HasValue)
                    {
                        if (mansione.DialogResult.Value)
                        {
                            this.Is_WORKING_FRAME_4Mansioni_ToRefresh = true;
                            App.ThisApp.HandleData.AttivitaOperaiList.Add(App.ThisApp.MansioneSel);
                        }
                    }
                    if (mansione.HasMessages)
                    {
                        this.OurMessageBox(mansione.Messages, MessageBoxButton.OK);
                    }
                } while (mansione.IsOkAltraClicked);
                #endregion
            }
            else if (CmdBtn.Id == "INS_TF")
            {
            }
            else if (CmdBtn.Id == "INS_NEW_REPARTO")
            {
                #region Codice WindowWnd di RepartoWnd
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_TF, null);
                StringBuilder Messages = new StringBuilder();
                RepartoWnd reparto;
                do
                {
                    App.ThisApp.RepartoSel = null;
                    reparto = new RepartoWnd(true);
                    if (!reparto.HasErrorsOnInit)
                    {
                        reparto.Owner = this;
                        Blur();
                        reparto.ShowDialog();
                        UnBlur(true);
                    }
                    if (reparto.DialogResult.HasValue)
                    {
                        if (reparto.DialogResult.Value)
                        {
                            this.Is_WORKING_FRAME_4Reparti_ToRefresh = true;
                        }
                    }
                    if (reparto.HasMessages)
                    {
                        this.OurMessageBox(reparto.Messages, MessageBoxButton.OK);
                    }
                } while (reparto.IsOkAltraClicked);
                #endregion
            }
            else if (CmdBtn.Id == "INS_NEW_TIPOLAV")
            {
                #region Codice WindowWnd di TipologiaLavWnd
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_TF, null);
                StringBuilder Messages = new StringBuilder();
                TipologiaLavWnd tipologiaLav;
                do
                {
                    App.ThisApp.TipoLavSel = null;
                    tipologiaLav = new TipologiaLavWnd(true);
                    if (!tipologiaLav.HasErrorsOnInit)
                    {
                        tipologiaLav.Owner = this;
                        Blur();
                        tipologiaLav.ShowDialog();
                        UnBlur(true);
                    }
                    if (tipologiaLav.DialogResult.HasValue)
                    {
                        if (tipologiaLav.DialogResult.Value)
                        {
                            this.Is_WORKING_FRAME_4TipoLav_ToRefresh = true;
                        }
                    }
                    if (tipologiaLav.HasMessages)
                    {
                        this.OurMessageBox(tipologiaLav.Messages, MessageBoxButton.OK);
                    }
                } while (tipologiaLav.IsOkAltraClicked);
                #endregion
            }
            else if (CmdBtn.Id == "INS_NEW_RISORSA_I40")
            {
                #region WindowWnd di RisorsaI40Wnd
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_TF, null);
                StringBuilder Messages = new StringBuilder();
                RisorsaI40Wnd risorsaI40;
                do
                {
                    App.ThisApp.RisorsaI40Sel = null;
                    risorsaI40 = new RisorsaI40Wnd(true);
                    if (!risorsaI40.HasErrorsOnInit)
                    {
                        risorsaI40.Owner = this;
                        Blur();
                        risorsaI40.ShowDialog();
                        UnBlur(true);
                    }
                    if (risorsaI40.DialogResult.HasValue)
                    {
                        if (risorsaI40.DialogResult.Value)
                        {
                            this.Is_WORKING_FRAME_4RisorseI40_ToRefresh = true;
                        }
                    }
                    if (risorsaI40.HasMessages)
                    {
                        this.OurMessageBox(risorsaI40.Messages, MessageBoxButton.OK);
                    }
                } while (risorsaI40.IsOkAltraClicked);
                #endregion
            }
            else if (CmdBtn.Id == "INS_NEW_UNIMIS")
            {
                #region WindowWnd di UnitaDiMisuraWnd
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_TF, null);
                StringBuilder Messages = new StringBuilder();
                UnitaDiMisuraWnd unitaDiMisura;
                do
                {
                    App.ThisApp.UnitaDiMisuraSel = null;
                    unitaDiMisura = new UnitaDiMisuraWnd(true);
                    if (!unitaDiMisura.HasErrorsOnInit)
                    {
                        unitaDiMisura.Owner = this;
                        Blur();
                        unitaDiMisura.ShowDialog();
                        UnBlur(true);
                    }
                    if (unitaDiMisura.DialogResult.HasValue)
                    {
                        if (unitaDiMisura.DialogResult.Value)
                        {
                            this.Is_WORKING_FRAME_4UnitaDiMisura_ToRefresh = true;
                        }
                    }
                    if (unitaDiMisura.HasMessages)
                    {
                        this.OurMessageBox(unitaDiMisura.Messages, MessageBoxButton.OK);
                    }
                } while (unitaDiMisura.IsOkAltraClicked);
                #endregion
            }
            else if (CmdBtn.Id == "ENUM_REPARTI")
            {
                #region Codice test PageReparti
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_TF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = this.Is_WORKING_FRAME_4Reparti_ToRefresh;
                this.Is_WORKING_FRAME_4Reparti_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageReparti);
                #endregion
            }
            else if (CmdBtn.Id == "ENUM_TIPOLAV")
            {
                #region Codice test PageTipologieLav
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_TF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = this.Is_WORKING_FRAME_4TipoLav_ToRefresh;
                this.Is_WORKING_FRAME_4TipoLav_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageTipologieLav);
                #endregion
            }
            else if (CmdBtn.Id == "ENUM_RISORSE_I40")
            {
                #region Codice test PageRisorseI40
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_TF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = this.Is_WORKING_FRAME_4RisorseI40_ToRefresh;
                this.Is_WORKING_FRAME_4RisorseI40_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageRisorseI40);
                #endregion
            }
            else if (CmdBtn.Id == "ENUM_UNIMIS")
            {
                #region Codice test PageUnitraDiMisure[PageUnitaDiMisure]
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_TF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = this.Is_WORKING_FRAME_4UnitaDiMisura_ToRefresh;
                this.Is_WORKING_FRAME_4UnitaDiMisura_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageUnitaDiMisure);
                #endregion
            }
            else if (CmdBtn.Id == "ENUM_LAV")
            {
                #region Codice test PageLavorazioni
                this.ElabLockUnlockMainMenuState(this.IMG_LAVORI, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = this.Is_WORKING_FRAME_4Lavorazioni_ToRefresh;
                this.Is_WORKING_FRAME_4Lavorazioni_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageLavorazioni);
                #endregion
            }
            else if (CmdBtn.Id == "ENUM_TF")
            {
                #region Codice test PageEnumTF 
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_TF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageEnumTF);
                #endregion
            }
            else if (CmdBtn.Id == "ENUM_OPE")
            {
                #region Codice test PageOperai [PageEnumOAttOXxx]
                this.ElabLockUnlockMainMenuState(this.IMG_OPERAI, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = this.Is_WORKING_FRAME_4Operai_ToRefresh;
                this.Is_WORKING_FRAME_4Operai_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageOperai);
                #endregion
            }
            else if (CmdBtn.Id == "ENUM_MANS")
            {
                #region Codice test PageMansioni 
                this.ElabLockUnlockMainMenuState(this.IMG_MANSIONI, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = this.Is_WORKING_FRAME_4Mansioni_ToRefresh;
                this.Is_WORKING_FRAME_4Mansioni_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageMansioni);
                #endregion
            }
            else if (CmdBtn.Id == "SET_DBCONN_OUTPUT")
            {
                #region Codice test PageDatabases
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageDatabases);
                #endregion
            }
            else if (CmdBtn.Id == "SET_OPTIONS")
            {
                #region Codice con PageOptions
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = true;  // Sempre, perche' riconobbia e chiave crittografa con gli altri parametri da inviare al server.
                WORKING_FRAME.NavigationService.Navigate(m_uriPageOptions);
                #endregion
            }
            else if (CmdBtn.Id == "SET_SKIN")
            {
                #region Codice skins
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageSkins);
                #endregion
            }
            else if (CmdBtn.Id == "ENABLE_ENTUSC")
            {
                #region Codice per abilitazione bottoni in/out
                 this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageAbilitaBtnEntUsc);
                #endregion
            }
            else if (CmdBtn.Id == "ENABLE_TIMER_OPERAZ")
            {
                #region Codice per abilitazione timer op
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageAbilitaTimerOperaz);
                #endregion
            }
            else if (CmdBtn.Id == "ENABLE_DIFFERENZIAZIONI")
            {
                #region Codice per abilitazione differenziazioni
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageSceltaDifferenziazioni);
                #endregion
            }
            else if (CmdBtn.Id == "SET_DURATA_TIMER")
            {
                #region Codice per durata timer
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageDurataTimerOperaz);
                #endregion
            }
            else if (CmdBtn.Id == "ENABLE_STATO_ATTOPE")
            {
                #region Codice per stato attivita operai
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageAbilitaVisStatoAttOpe);
                #endregion
            }
            else if (CmdBtn.Id == "ORDER_BY")
            {
                #region Codice con ordinamenti
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageOrdinamenti);
                #endregion
            }
            else if (CmdBtn.Id == "ENABLE_ADDVOCI_SCHEDALAV")
            {
                #region Codice test PageAddVociSchedaLav
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageAddVociSchedaLav);
                #endregion
            }
            else if (CmdBtn.Id == "ENABLE_VIS_FOTO")
            {
                #region Codice con Abilitaz controllo sicurezza
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageVisFoto);
                #endregion
            }
            else if (CmdBtn.Id == "SET_SENTP_SRVRNAME")
            {
                #region Codice PageSentPSrvrName
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageSentPSrvrName);
                #endregion
            }
            else if (CmdBtn.Id == "MODE_OP")
            {
                #region Codice PageModalitaOperativa
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageModalitaOperativa);
                #endregion
            }
            else if (CmdBtn.Id == "EXPORT_TO_SELESTA")
            {
                #region Codice PageExproteSelesta
                if (App.ThisApp.IsModalitaOperativaTFM5Stelle)
                {
                    this.OurMessageBox(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_ALERT_EXPORT, MessageBoxButton.OK);
                }
                String sServerName = App.ThisApp.HandleDb.DataSource;
                String sUsername = App.ThisApp.HandleDb.GetOltreDbUserID();
                String sPassword = App.ThisApp.HandleDb.GetOltreDbPassword();
                String sDBName = App.ThisApp.HandleDb.GetOltreDbName();
                StringBuilder sbMsg = new StringBuilder();
                this.OurWaitMessageBox(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_PLEASE_WAIT, true);
                App.ThisApp.HandleData.ExportToSelesta(sServerName, sUsername, sPassword, sDBName, "", sbMsg);
                this.OurWaitMessageBox("", false);
                if (sbMsg.Length > 0)
                {
                    this.OurMessageBox(sbMsg.ToString(), MessageBoxButton.OK);
                }
                #endregion
            }
            else if (CmdBtn.Id == "REPORT_TIMBR")
            {
                #region Codice PageReportTimbr
                StringBuilder sbMsg = new StringBuilder();
                App.ThisApp.DoStartRReports(sbMsg);
                if (sbMsg.Length > 0)
                {
                    this.OurMessageBox(sbMsg.ToString(), MessageBoxButton.OK);
                }
                #endregion
            }
            else if (CmdBtn.Id == "CRUD_TIMBRATURE")
            {
                #region Codice con PageCrudTimbrature
                this.ElabLockUnlockMainMenuState(this.IMG_OPERAI, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageTimbrature);
                #endregion
            }
            else if ((CmdBtn.Id == "BACKUP_OLTRE3D_DATA")  ||
                     (CmdBtn.Id == "BACKUP_TOUCHDB_DATA")  ||
                     (CmdBtn.Id == "RESTORE_OLTRE3D_DATA") ||
                     (CmdBtn.Id == "RESTORE_TOUCHDB_DATA"))
            {
                #region Codice abilitazioni Backup/Restore
                StringBuilder sbMsg = new StringBuilder();
                string sDbBrBeName = ((CmdBtn.Id == "BACKUP_OLTRE3D_DATA") || (CmdBtn.Id == "RESTORE_OLTRE3D_DATA")) ? App.ThisApp.HandleDb.GetOltreDbName() : "TouchFlow";
                App.OperazioniSuDB opDB = ((CmdBtn.Id == "BACKUP_OLTRE3D_DATA") || (CmdBtn.Id == "BACKUP_TOUCHDB_DATA")) ? App.OperazioniSuDB.BACKUP_DB : App.OperazioniSuDB.RESTORE_DB;
                App.ThisApp.DoBackupRestore(sDbBrBeName, opDB, sbMsg);
                if (sbMsg.Length > 0)
                {
                    this.OurMessageBox(sbMsg.ToString(), MessageBoxButton.OK);
                }
                #endregion
            }
            else if  (CmdBtn.Id == "OPZIONI_FOTO")
            {
                #region Codice per opzioni foto
                OpzioniFotoWindow opzioniFotoWnd = new OpzioniFotoWindow(App.ThisApp.HandleData, this.SLIDER_4SCALING.Value);
                opzioniFotoWnd.AllowsTransparency = true;
                opzioniFotoWnd.Background = Brushes.Transparent;
                this.Blur();
                opzioniFotoWnd.ShowDialog();
                this.UnBlur(true);
                if (opzioniFotoWnd.DialogResult != null)
                {
                    if (opzioniFotoWnd.DialogResult == true)
                    {
                        // Focus relativo di msg finale message box.
                        StringBuilder Messages = new StringBuilder();
                        App.ThisApp.HandleData.LoadOpzioniFoto(Messages);
                        if (Messages.Length > 0)
                        {
                            this.OurMessageBox(Messages.ToString(), MessageBoxButton.OK);
                        }
                    }
                }
                #endregion
            }
            else if (CmdBtn.Id == "ENABLE_COMPLETED")
            {
                #region Codice abilitazioni Completed
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageAbilitaCompleted);
                #endregion
            }
            else if (CmdBtn.Id == "ENABLE_TURNI_24_ORE")
            {
                #region Codice abilitazioni Turni24Ore (predef 1&3, custom 2&4)
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageTurni24OrePredef);
                #endregion
            }
            else if (CmdBtn.Id == "ENABLE_INDUSTRIA_40")
            {
                #region Codice abilitazioni Industria 40  
                this.ElabLockUnlockMainMenuState(this.IMG_CONFIG_ALLTF, null);
                EnableWorkingFrame(true);
                EnableSubMenuFrames(false);
                this.Is_WORKING_FRAME_ToRefresh = false;
                WORKING_FRAME.NavigationService.Navigate(m_uriPageIndustria40);
                #endregion
            }
        }
        #region Events handling item main menu
        // Config
        private void OnMouseOverImgConfig(object sender, MouseEventArgs e)
        {
            // Il controllo delle Tag serve a saltare gli eventuali action se siamo in fase di inizializzazione.
            if (this.IMG_CONFIG_TF.Tag == null)
            {
                return;
            }
            if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) ||
                 (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) || (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
            {
                return;
            }
            TXTBLK_CONFIG_TF_TIPH.Visibility = Visibility.Visible;
            this.FRAME_MENU_UTILITY.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_TF.Visibility = System.Windows.Visibility.Visible;
            this.FRAME_MENU_ALLTF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_MANS.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_OPE.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_LAV.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void OnMouseLeaveImgConfig(object sender, MouseEventArgs e)
        {
            TXTBLK_CONFIG_TF_TIPH.Visibility = Visibility.Hidden;
        }
        private void IMG_CONFIG_TF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ElabLockUnlockMainMenuState(sender, e);
        }
        // Config All
        private void OnMouseOverImgConfigAll(object sender, MouseEventArgs e)
        {
            // Il controllo delle Tag serve a saltare gli eventuali action se siamo in fase di inizializzazione.
            if (this.IMG_CONFIG_TF.Tag == null)
            {
                return;
            }
            if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) ||
                 (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) || (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
            {
                return;
            }
            TXTBLK_CONFIG_ALLTF_TIPH.Visibility = Visibility.Visible;
            this.FRAME_MENU_UTILITY.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_TF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_ALLTF.Visibility = System.Windows.Visibility.Visible;
            this.FRAME_MENU_MANS.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_OPE.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_LAV.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void OnMouseLeaveImgConfigAll(object sender, MouseEventArgs e)
        {
            TXTBLK_CONFIG_ALLTF_TIPH.Visibility = Visibility.Hidden;
        }
        private void IMG_CONFIG_ALLTF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ElabLockUnlockMainMenuState(sender, e);
        }
        // Mans
        private void OnMouseOverImgMans(object sender, MouseEventArgs e)
        {
            // Il controllo delle Tag serve a saltare gli eventuali action se siamo in fase di inizializzazione.
            if (this.IMG_CONFIG_TF.Tag == null)
            {
                return;
            }
            if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) ||
                 (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) || (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
            {
                return;
            }
            if (!CanUseOltreDb())
            {
                this.EnableSubMenuFrames(false);
                return;     // Solo menu di configurazione touch consentita.
            }
            TXTBLK_MANSIONI_TIPH.Visibility = Visibility.Visible;
            this.FRAME_MENU_UTILITY.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_TF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_ALLTF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_MANS.Visibility = System.Windows.Visibility.Visible;
            this.FRAME_MENU_OPE.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_LAV.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void OnMouseLeaveImgMans(object sender, MouseEventArgs e)
        {
            TXTBLK_MANSIONI_TIPH.Visibility = Visibility.Hidden;
        }
        private void IMG_MANSIONI_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ElabLockUnlockMainMenuState(sender, e);
        }
        // Operator
        private void OnMouseOverImgOpe(object sender, MouseEventArgs e)
        {
            // Il controllo delle Tag serve a saltare gli eventuali action se siamo in fase di inizializzazione.
            if (this.IMG_CONFIG_TF.Tag == null)
            {
                return;
            }
            if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) ||
                 (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) || (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
            {
                return;
            }
            if (!CanUseOltreDb())
            {
                this.EnableSubMenuFrames(false);
                return;     // Solo menu di configurazione touch consentita.
            }
            TXTBLK_OPERAI_TIPH.Visibility = Visibility.Visible;
            this.FRAME_MENU_UTILITY.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_TF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_ALLTF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_MANS.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_OPE.Visibility = System.Windows.Visibility.Visible;
            this.FRAME_MENU_LAV.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void OnMouseLeaveImgOpe(object sender, MouseEventArgs e)
        {
            TXTBLK_OPERAI_TIPH.Visibility = Visibility.Hidden;
        }
        private void IMG_OPERAI_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ElabLockUnlockMainMenuState(sender, e);
        }
        // Work
        private void OnMouseOverImgLavori(object sender, MouseEventArgs e)
        {
            // Il controllo delle Tag serve a saltare gli eventuali action se siamo in fase di inizializzazione.
            if (this.IMG_CONFIG_TF.Tag == null)
            {
                return;
            }
            if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) ||
                 (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) || (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
            {
                return;
            }
            if (!CanUseOltreDb())
            {
                this.EnableSubMenuFrames(false);
                return;     // Solo menu di configurazione touch consentita.
            }
            TXTBLK_LAVORI_TIPH.Visibility = Visibility.Visible;
            this.FRAME_MENU_UTILITY.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_TF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_ALLTF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_MANS.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_OPE.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_LAV.Visibility = System.Windows.Visibility.Visible;
        }
        private void OnMouseLeaveImgLavori(object sender, MouseEventArgs e)
        {
            TXTBLK_LAVORI_TIPH.Visibility = Visibility.Hidden;
        }
        private void IMG_LAVORI_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ElabLockUnlockMainMenuState(sender, e);
        }
        // utility
        private void OnMouseOverImgUtility(object sender, MouseEventArgs e)
        {
            // Il controllo delle Tag serve a saltare gli eventuali action se siamo in fase di inizializzazione.
            if (this.IMG_UTILITY.Tag == null)
            {
                return;
            }
            if ((IMG_UTILITY.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_TF.Tag.Equals(StatoMenu.LOCK)) || (IMG_CONFIG_ALLTF.Tag.Equals(StatoMenu.LOCK)) ||
                 (IMG_MANSIONI.Tag.Equals(StatoMenu.LOCK)) || (IMG_OPERAI.Tag.Equals(StatoMenu.LOCK)) || (IMG_LAVORI.Tag.Equals(StatoMenu.LOCK)))
            {
                return;
            }
            TXTBLK_UTILITY_TIPH.Visibility = Visibility.Visible;
            this.FRAME_MENU_UTILITY.Visibility = System.Windows.Visibility.Visible;
            this.FRAME_MENU_TF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_ALLTF.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_MANS.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_OPE.Visibility = System.Windows.Visibility.Collapsed;
            this.FRAME_MENU_LAV.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void OnMouseLeaveImgUtility(object sender, MouseEventArgs e)
        {
            TXTBLK_UTILITY_TIPH.Visibility = Visibility.Hidden;
        }
        private void IMG_UTILITY_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ElabLockUnlockMainMenuState(sender, e);
        }
        // frame working -->> Tolgo i frames del main working e ripristino main menu.
        private void STKPAN_MAIN_MENU_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((WORKING_FRAME.Visibility == Visibility.Visible))
            {
                EnableWorkingFrame(false);
            }
            this.EnableMainMenu((WORKING_FRAME.Visibility == Visibility.Collapsed));
        }
        #endregion
        //
        // WORKING_FRAME- Event handling delle funzioni Main menu
        //
        private void WORKING_FRAME_LoadCompleted(object sender, NavigationEventArgs e)
        {
            #region Codice con UserMansLavPage
            if (this.Is_WORKING_FRAME_ToRefresh)
            {
                this.Is_WORKING_FRAME_ToRefresh = false;
                // Facendo tutto qui, evito il lampeggiamento durante il refresh.
                this.WORKING_FRAME.Refresh();
                return;             // ************* EXIT FROM THIS FUNCTION.
            }
            #endregion
        }
    }
}
