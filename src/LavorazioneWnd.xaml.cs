/*
 * A WPF dialog that creates a new job (Commessa) or edits an existing one, and saves it with its
 * client, vehicle, work items, operator assignments and photos. The constructor takes the job from
 * App.ThisApp.CommessaSel, or creates one, and makes it the DataContext. It then loads lookup
 * lists and binds the combo and list boxes to them. While the window is open, key-up and selection
 * handlers search clients and vehicles as the user types, and keep per-terminal operator flags up
 * to date. Pressing OK runs OnCmdBtnClick, which checks the input and pushes the remaining control
 * values into m_COMMESSA. It then saves the job, its items and its assignments in a fixed order,
 * sets DialogResult and saves the photos.
 */
#region IMPORT NAMESPACES
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

using DRAROTEC.Common.Sys;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Data.Utility;
using DRAROTEC.Touch.Resources.Properties;
using DRAROTEC.Touch.Windows;
using DRAROTEC.Windows;
using UserControls = DRAROTEC.Touch.Windows.Controls.UserControls;
#endregion

namespace DRAROTEC.Touch.TouchFlowManager
   {
   /// <summary>
   /// Interaction logic for LavorazioneWnd.xaml
   /// </summary>
   public partial class LavorazioneWnd : BaseWindow
      {
      #region MEMBERS DECLARATION
      /// <summary>
      /// Holds the results of the plate search. TBOX_TARGA_KeyUp clears and refills it on each key
      /// it handles, and LB_VEICOLI shows it only when it is not empty.
      /// </summary>
      private ItemBaseList m_VEICOLI = new ItemBaseList();
      /// <summary>
      /// Holds the results of the surname search, filled by TBOX_CLI_COGNOME_KeyUp in the same way
      /// as m_VEICOLI.
      /// </summary>
      private ItemBaseList m_CLIENTI = new ItemBaseList();
      /// <summary>
      /// Backing field for IsExistingCli. Typing a surname sets it to false and picking from
      /// LB_CLIENTI sets it to true. OnCmdBtnClick reads it to decide whether to keep or blank the
      /// client codes.
      /// </summary>
      private Boolean m_bIsExistingCli;
      /// <summary>
      /// Backing field for IsExistingVei. Typing a plate sets it to false and picking from
      /// LB_VEICOLI sets it to true.
      /// </summary>
      private Boolean m_bIsExistingVei;
      /// <summary>
      /// True while CB_CUBOMGN shows the hint text put there by a touch, so that the first typed
      /// character clears the hint instead of being appended to it.
      /// </summary>
      private Boolean m_bStartEnterCuboMText;
      /// <summary>
      /// The job being edited and the window's DataContext. Every value read from the controls is
      /// written here, and it only becomes App.ThisApp.CommessaSel after a successful save.
      /// </summary>
      private Commessa m_COMMESSA;
      /// <summary>
      /// Loaded only for a new job. It is only read after the IsNuova test, so it stays null for an
      /// existing job without being dereferenced.
      /// </summary>
      private List<VocePredefinita> m_VociCinquestelleSoloPredefinite;
      /// <summary>
      /// Applied to BRDR_MAIN in the constructor with radius 0, so it only shows while Blur(true)
      /// is in effect.
      /// </summary>
      private BlurEffect m_blurEffect = new BlurEffect();
      /// <summary>
      /// Index of the terminal selected before the current one, or -1 before the first selection.
      /// It lets the previous terminal's operator flags be stored before the list is reloaded.
      /// </summary>
      private Int32 m_iPrevSelectedIndex = -1;
      #endregion

      #region PROPERTIES
      /// <summary>
      /// Raises OnPropertyChanged so that XAML bound to this flag updates when searches and
      /// selections change it.
      /// </summary>
      public Boolean IsExistingVei
         {
         get
            {
            return m_bIsExistingVei;
            }
         set
            {
            m_bIsExistingVei = value;
            OnPropertyChanged("IsExistingVei");
            }
         }
      /// <summary>
      /// Raises OnPropertyChanged like IsExistingVei; the constructor, the surname search and both
      /// list selections set it.
      /// </summary>
      public Boolean IsExistingCli
         {
         get
            {
            return m_bIsExistingCli;
            }
         set
            {
            m_bIsExistingCli = value;
            OnPropertyChanged("IsExistingCli");
            }
         }
      /// <summary>
      /// Set only when OK processing reaches the end, to true when BTN_OK_ALTRA started it. It is
      /// public, so the opener can read it after the dialog closes.
      /// </summary>
      public Boolean IsOkAltraClicked { get; set; }
      public Boolean IsNuova { get; set; }
      /// <summary>
      /// Returns the first message that applies, or an empty string. The first is chosen when the
      /// differentiation tab is selected and the chosen terminal has
      /// AssociazioniTermOpeLavAbilitate false. The second when the current differentiation is not
      /// analytic, the third when it is not disabled. LB_TERMINALI_SelectionChanged raises the
      /// change notification for it.
      /// </summary>
      public String Info
         {
         get
            {
            var strInfo = String.Empty;
            if (TBITM_DIFF.IsSelected && (LB_TERMINALI.SelectedItem is Terminale) && !((Terminale) LB_TERMINALI.SelectedItem).AssociazioniTermOpeLavAbilitate)
               strInfo = DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_PROMEM_DO_CORR_ON;
            else
            if (!App.ThisApp.HandleData.DifferenziazioneCorrente.IsDiffAnalitica)
               strInfo = DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_INFO_DIFF_ON;
            else
            if (!App.ThisApp.HandleData.DifferenziazioneCorrente.IsDiffDisabilitata)
               strInfo = DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_INFO_REPARTI_OFF;
            return strInfo;
            }
         }
      #endregion

      #region CTOR(s)
      /// <summary>
      /// InitializeComponent must run before any named control is touched. The existing-client and
      /// existing-vehicle flags start true only when editing an existing job.
      /// </summary>
      public LavorazioneWnd (Boolean bIsNuova) : base()
         {
         IsNuova = bIsNuova;
         IsExistingCli = !IsNuova;
         IsExistingVei = !IsNuova;
         IsOkAltraClicked = false;

         InitializeComponent();

         // When no job is selected, a new Commessa is built with true. CommessaSel is then
         // replaced by the result of Clone() while the window edits m_COMMESSA; only a successful
         // save puts m_COMMESSA back into CommessaSel.
         m_COMMESSA = App.ThisApp.CommessaSel;
         if (m_COMMESSA == null)
         m_COMMESSA = new Commessa(true);
         App.ThisApp.CommessaSel = m_COMMESSA.Clone();

         App.ThisApp.HandleData.LoadDifferenziazioneCorrente();
         // The paint type list is built around SmaltoTypes.NessunaIndicazione, and the current
         // vehicle's TipoSmalto is selected in it straight away.
         CB_TIPO_SMALTO.ItemsSource = new ItemBaseList(SmaltoTypes.NessunaIndicazione);
         SetCbTipoSmaltoSelectedItem();

         // For a new job only, the free cubes and predefined items are loaded. Each failure is
         // OR-ed into HasErrorsOnInit, so a single failure closes the window at the end of the
         // constructor.
         if (IsNuova)
            {
            var CB_ITEM_CUBOMGN_BSIDESOURCE = new ItemBaseList();
            HasErrorsOnInit |= !App.ThisApp.HandleData.LoadCubiMagnLiberi(CB_ITEM_CUBOMGN_BSIDESOURCE, ResultMessage);
            HasErrorsOnInit |= !App.ThisApp.HandleData.LoadVociCinquestelleSoloPredefinite(ref m_VociCinquestelleSoloPredefinite, ResultMessage);
            var binding = new Binding() { Source = CB_ITEM_CUBOMGN_BSIDESOURCE };
            CB_CUBOMGN.SetBinding(ItemsControl.ItemsSourceProperty, binding);
            // A new job gets the current date and time as DataEntrata before the pickers bind to
            // it.
            m_COMMESSA.DataEntrata = DateTime.Now;
            }
         // Only the cube field that OK reads is shown: the free cubes for a new job, the job's own cube otherwise.
         (IsNuova ? (UIElement) TBOX_CUBOMGN : CB_CUBOMGN).Visibility = Visibility.Collapsed;

         // Assigned only after m_COMMESSA is final, so every binding targets the same object that
         // OK later saves.
         DataContext = m_COMMESSA;
         // An existing job loads the operator assignments stored for its DocCod. A new job has no
         // DocCod yet, so every operator's flag is cleared instead.
         if (!IsNuova)
            HasErrorsOnInit |= !App.ThisApp.HandleData.LoadCorrispondenzeOperai(CorrAssociazioneTypes.TerminaleOperaioLavoroEffettivo, m_COMMESSA.SchedaLavori.DocCod, ResultMessage);
         else
            App.ThisApp.HandleData.OperaiList.SetHaCorrispondenzeStatus(false);

         var binding4OperaiList = new Binding() { Source = App.ThisApp.HandleData.OperaiList };
         LB_OPERAI.SetBinding(ItemsControl.ItemsSourceProperty, binding4OperaiList);

         // Terminal flags are derived from the operator list and the DocCod, so this must follow
         // the operator loading above.
         App.ThisApp.HandleData.Terminali.SetHaCorrispondenzeStatus(App.ThisApp.HandleData.OperaiList, m_COMMESSA.SchedaLavori.DocCod);
         var binding4Terminali = new Binding() { Source = App.ThisApp.HandleData.Terminali };
         LB_TERMINALI.SetBinding(ItemsControl.ItemsSourceProperty, binding4Terminali);

         m_blurEffect.Radius = 0.0;
         BRDR_MAIN.Effect = m_blurEffect;

         // When the differentiation is not analytic, the window opens on the first tab.
         if (!App.ThisApp.HandleData.DifferenziazioneCorrente.IsDiffAnalitica)
            TABCTL_LAV.SelectedIndex = 0;

         CB_TIPOLAV.ItemsSource = App.ThisApp.HandleData.TipologieLav;
         // A new job gets the default type, while an existing one is matched by TipoLavCod. Either
         // selection fires CB_TIPOLAV_SelectionChanged, which fills the department list.
         if (IsNuova)
            CB_TIPOLAV.SelectedItem = App.ThisApp.HandleData.TipologieLav.DefaultItem;
         else
            SetCbTipolavSelectedItem();
         // Two state strings plus an empty entry. SetCbStatoPraSelectedItem matches the job's
         // StatoPratica against their text, ignoring case.
         CB_STATOPRA.ItemsSource = new ItemBaseList(new[] { DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_LAV_IN_CORSO, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_LAV_TERMINATE }, String.Empty);
         SetCbStatoPraSelectedItem(m_COMMESSA.StatoPratica);
         TXTBLK_HEADER_OPE.SetText(DRAROTEC.Touch.Resources.Properties.Resources.APPLBL_TIT_OPEXLAV, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_SELEZ);
         OURMESSAGEBOX.SetMainLayoutContainer(MAIN_LAYOUT_CONTAINER);

         // One routed handler receives the clicks of every OurCmdButton in the window;
         // OnCmdBtnClick filters them by name.
         AddHandler(UserControls.OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));

         // The window is constructed fully first and then closed if any load failed.
         if (HasErrorsOnInit)
            Close();
         }
      #endregion

      #region PRIVATE METHODS
      /// <summary>
      /// Radius 30 with the main border disabled while a child dialog is open; false restores
      /// radius 0 and input.
      /// </summary>
      private void Blur (Boolean bDoIt)
         {
         m_blurEffect.Radius = bDoIt ? 30.0 : 0.0;
         BRDR_MAIN.IsEnabled = !bDoIt;
         }

      /// <summary>
      /// Stores, for every operator, the current assignment to TERMINALE for this job's DocCod,
      /// passing true to SetLavCorr. A null terminal does nothing.
      /// </summary>
      private void MemCorrStatus (ref Terminale TERMINALE)
         {
         if (TERMINALE == null) return;
         foreach (Operaio2 OPERAIO in App.ThisApp.HandleData.OperaiList)
            OPERAIO.SetLavCorr(TERMINALE, m_COMMESSA.SchedaLavori.DocCod, true);
         }

      /// <summary>
      /// Case-insensitive linear search; when no item matches, the current selection is left
      /// unchanged.
      /// </summary>
      private void SetCbStatoPraSelectedItem (String strStatoPraSelez)
         {
         for (Int32 index = 0; index < CB_STATOPRA.Items.Count; index++)
            {
            var TOUCHITEMBASE = (TouchItemBase) CB_STATOPRA.Items[index];
            if (TOUCHITEMBASE.ItemDescr.ToUpper() != strStatoPraSelez.ToUpper()) continue;
            CB_STATOPRA.SelectedItem = TOUCHITEMBASE;
            return;
            }
         }
      /// <summary>
      /// Selects the vehicle's paint type.
      /// </summary>
      private void SetCbTipoSmaltoSelectedItem ()
         {
         // FirstOrDefault yields null when no tag equals the vehicle's TipoSmalto, which clears
         // the selection.
         CB_TIPO_SMALTO.SelectedItem = ((ItemBaseList) CB_TIPO_SMALTO.ItemsSource).FirstOrDefault(ITEM => (SmaltoTypes) ITEM.Tag == m_COMMESSA.Veicolo.TipoSmalto);
         }
      /// <summary>
      /// Stops at the first type whose TipoLavCod equals the job's. If none matches, the selection
      /// is left unchanged.
      /// </summary>
      private void SetCbTipolavSelectedItem ()
         {
         foreach (TipologiaLav TIPOLAVORAZIONE in App.ThisApp.HandleData.TipologieLav)
            {
            if ((TIPOLAVORAZIONE != null) &&
                (TIPOLAVORAZIONE.TipoLavCod == m_COMMESSA.TipoLavCod))
               {
               CB_TIPOLAV.SelectedItem = TIPOLAVORAZIONE;
               break;
               }
            }
         }
      /// <summary>
      /// Fills the department combo with the departments of the selected type. If that type is the
      /// job's own type, the job's RepCodCurrent department is selected; otherwise the first
      /// department is. For example, a job of type A in department R2 shows R2, switching to type B
      /// selects B's first department, and switching back to A selects R2 again.
      /// </summary>
      private void SetCbRepartiSelectedItem ()
         {
         TipologiaLav TIPOLAVORAZIONE = (TipologiaLav) CB_TIPOLAV.SelectedItem;
         if (TIPOLAVORAZIONE == null) return;
         // Called both on type change and on the department combo's Loaded event, so the field may
         // not be assigned yet.
         if (CB_REPARTI != null) 
            {
            CB_REPARTI.ItemsSource = TIPOLAVORAZIONE.RepartiPerTipologiaLav;
            if (TIPOLAVORAZIONE.RepartiPerTipologiaLav.Count > 0)
               {
               if (TIPOLAVORAZIONE.TipoLavCod == m_COMMESSA.TipoLavCod)
                  {
                  foreach (Reparto REPARTO in TIPOLAVORAZIONE.RepartiPerTipologiaLav)
                     {
                     if ((REPARTO != null) &&
                         (REPARTO.RepCod == m_COMMESSA.RepCodCurrent))
                        {
                        CB_REPARTI.SelectedItem = REPARTO;
                        return;
                        }
                     }
                  }
               else
                  CB_REPARTI.SelectedItem = TIPOLAVORAZIONE.RepartiPerTipologiaLav[0];
               }
            }
         }
      /// <summary>
      /// Re-enables every tab, then enables the differentiation tab only for analytic
      /// differentiation. It runs after child dialogs and before jumping to a tab to show an error.
      /// </summary>
      private void DoTabItemEnabledWorkAround ()
         {
         foreach (TabItem TABITEM in TABCTL_LAV.Items)
            {
            if (!TABITEM.IsEnabled)
               TABITEM.IsEnabled = true;
            }
         TBITM_DIFF.IsEnabled = App.ThisApp.HandleData.DifferenziazioneCorrente.IsDiffAnalitica;
         }
      #endregion

      #region EVENT HANDLERS
      /// <summary>
      /// Copies the scale factor from an owning MainWnd's slider and applies it as a layout
      /// transform; any other owner leaves the default scale.
      /// </summary>
      private void LAVORAZIONE_WINDOW_Loaded (Object sender, RoutedEventArgs e)
         {
         if (Owner is MainWnd)
            {
            var MW = Owner as MainWnd;
            SLIDER_4SCALING.Value = MW.SLIDER_4SCALING.Value;
            LayoutTransform = new ScaleTransform(SLIDER_4SCALING.Value, SLIDER_4SCALING.Value);
            }
         }
      /// <summary>
      /// Only BTN_OK, BTN_OK_ALTRA and BTN_ANNULLA are handled and marked handled. Annulla only
      /// clears the job's photos when the BLL has no pending tasks. OK runs in order: reconcile
      /// client and vehicle codes, validate dates, push control values, save the job, save the
      /// items, save the assignments, close, and save the photos. Any check that fails returns
      /// early with the window still open.
      /// </summary>
      private async void OnCmdBtnClick (Object sender, RoutedEventArgs e)
         {
         if (e.OriginalSource is UserControls.OurCmdButton == false)
            return;
         var OURCMDBTN = e.OriginalSource as UserControls.OurCmdButton;
         if ((OURCMDBTN.Name != "BTN_OK") && (OURCMDBTN.Name != "BTN_ANNULLA") && (OURCMDBTN.Name != "BTN_OK_ALTRA"))
         return;
         e.Handled = true;

         if (OURCMDBTN.Name == "BTN_ANNULLA")
            {
            if (!DRAROTEC.Touch.Data.BLL.Instance.Tasks.Any())
               DRAROTEC.Touch.Data.BLL.Instance.CleanUpFoto(m_COMMESSA.Fotografie); // questa è l'occasione buona per cancellare tutti i file nella cartella _TEMP tos_temp
            return;
            }

         StringBuilder stbld = new StringBuilder();

         // For a new job with a client picked from the list, a vehicle owned by a different client
         // (for example client C1 with vehicle owner C9) is reassigned. If the vehicle was also
         // picked from the list, the user is asked first, and answering No goes back to the client
         // tab. After reassignment, the vehicle's CliCod becomes the client's and its VeiCod is
         // blanked.
         if (IsNuova)
            {
            if (IsExistingCli)
               {
               if (m_COMMESSA.Cliente.CliCod != m_COMMESSA.Veicolo.CliCod)
                  {
                  if (IsExistingVei && OURMESSAGEBOX.Show(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_ALERT_CHNG_PROP_VEICOLO, MessageBoxButton.YesNo) == MessageBoxResult.No)
                     {
                     DoTabItemEnabledWorkAround();
                     TABCTL_LAV.SelectedIndex = 2;
                     FocusManager.SetFocusedElement(TABCTL_LAV, TBOX_CLI_COGNOME);
                     return;
                     }
                  m_COMMESSA.Veicolo.CliCod = m_COMMESSA.Cliente.CliCod;
                  m_COMMESSA.Veicolo.VeiCod = String.Empty;
                  }
               }
            else
               {
               // A client that was typed rather than picked gets blank codes on both client and
               // vehicle.
               m_COMMESSA.Cliente.CliCod = String.Empty;
               m_COMMESSA.Veicolo.VeiCod = String.Empty;
               m_COMMESSA.Veicolo.CliCod = String.Empty;
               }
            }
         // The date pickers' values are pushed into m_COMMESSA explicitly, so the validation
         // checks below see what is on screen.
         var be = DTPKR_DTENTRATA.GetBindingExpression(DatePicker.SelectedDateProperty);
         if (be != null)
            be.UpdateSource();
         be = DTPKR_DTPREVISTACONS.GetBindingExpression(DatePicker.SelectedDateProperty);
         if (be != null)
            be.UpdateSource();
         if (Validation.GetHasError(DTPKR_DTENTRATA))
            {
            TABCTL_LAV.SelectedIndex = 0;
            FocusManager.SetFocusedElement(TABCTL_LAV, DTPKR_DTENTRATA);
            return;
            }
         else
         if (Validation.GetHasError(DTPKR_DTPREVISTACONS))
            {
            TABCTL_LAV.SelectedIndex = 0;
            FocusManager.SetFocusedElement(TABCTL_LAV, DTPKR_DTPREVISTACONS);
            return;
            }
         else
         if (DTPKR_DTENTRATA.SelectedDate.CompareShortDateTo(DTPKR_DTPREVISTACONS.SelectedDate) > 0)
            {
            stbld.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_AVV_DATE_INCOERENTI);
            var stbld_name = new StringBuilder();
            stbld_name.AppendLine().Append(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_DATA_ENTR).Append("-").Append(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_DATA_PREV_CONSEGNA);
            stbld.Replace(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, stbld_name.ToString());
            OURMESSAGEBOX.Show(stbld.ToString(), MessageBoxButton.OK);
            DoTabItemEnabledWorkAround();
            TABCTL_LAV.SelectedIndex = 0;
            FocusManager.SetFocusedElement(TABCTL_LAV, DTPKR_DTENTRATA);
            return;
            }

         // For a new job, a blank plate or description asks for confirmation. Answering No goes to
         // the vehicle tab and focuses the blank description first, else the blank plate.
         if (IsNuova)
            {
            if ((TBOX_TARGA.Text.Length == 0) ||
                (TBOX_VEI_DESCR.Text.Length == 0))
               if (OURMESSAGEBOX.Show(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_PROMEM_COMPILA_DATI_VEIC, MessageBoxButton.YesNo) == MessageBoxResult.No)
                  {
                  DoTabItemEnabledWorkAround();
                  TABCTL_LAV.SelectedIndex = 1;
                  if (TBOX_VEI_DESCR.Text.Length == 0)
                     FocusManager.SetFocusedElement(TABCTL_LAV, TBOX_VEI_DESCR);
                  else
                  if (TBOX_TARGA.Text.Length == 0)
                     FocusManager.SetFocusedElement(TABCTL_LAV, TBOX_TARGA);
                  return;
                  }

            // The cube comes from the selected free cube's text, or from whatever was typed when
            // nothing is selected. An existing job uses the text box binding instead.
            TouchItemBase TOUCHITEMBASE = CB_CUBOMGN.SelectedItem as TouchItemBase;
            if (TOUCHITEMBASE != null)
               m_COMMESSA.CuboMagnetico = TOUCHITEMBASE.ItemDescr;
            else
               m_COMMESSA.CuboMagnetico = CB_CUBOMGN.Text;
            }
         else
            {
            be = TBOX_CUBOMGN.GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            be.UpdateSource();
            }
         // The two Xceed time pickers bind through UpDownBase's ValueProperty, which is why their
         // binding expression is fetched with that generic type.
         be = TPKR_ORAENTRATA.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<DateTime?>.ValueProperty);
         if (be != null)
            be.UpdateSource();
         be = TPKR_ORAPREVISTACONS.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<DateTime?>.ValueProperty);
         if (be != null)
            be.UpdateSource();

         // With no state selected, the job is saved as APPSTR_LAV_IN_CORSO.
         TouchItemBase TOUCHITEMBASE4STATOPRA = CB_STATOPRA.SelectedItem as TouchItemBase;
         if (TOUCHITEMBASE4STATOPRA != null)
            m_COMMESSA.StatoPratica = TOUCHITEMBASE4STATOPRA.ItemDescr;
         else
            m_COMMESSA.StatoPratica = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_LAV_IN_CORSO;

         TipologiaLav TIPOLAV = CB_TIPOLAV.SelectedItem as TipologiaLav;
         if (TIPOLAV != null)
            m_COMMESSA.TipoLavCod = TIPOLAV.TipoLavCod;
         else
            m_COMMESSA.TipoLavCod = null;

         // With no department selected, both the department code and its order number are saved as
         // null.
         Reparto REPARTO = CB_REPARTI.SelectedItem as Reparto;
         if (REPARTO != null)
            {
            m_COMMESSA.RepCodCurrent = REPARTO.RepCod;
            m_COMMESSA.RepOrderNumber = REPARTO.RepOrderNumber4GivenTipologiaLav;
            }
         else
            {
            m_COMMESSA.RepCodCurrent = null;
            m_COMMESSA.RepOrderNumber = null;
            }
         // For an existing job, the text is compared with the model before UpdateSource runs.
         // After the push they would always be equal, and a change would go unreported.
         if (!IsNuova)
            {
            if ((TBOX_CLI_COGNOME.Text != m_COMMESSA.Cliente.CliCognome) ||
                (TBOX_CLI_NOME.Text != m_COMMESSA.Cliente.CliNome))
               {
               ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_ALERT_CHNG_ANAG_CLI).AppendLine();
               }
            }
         be = TBOX_CLI_COGNOME.GetBindingExpression(TextBox.TextProperty);
         if (be != null)
            be.UpdateSource();
         be = TBOX_CLI_NOME.GetBindingExpression(TextBox.TextProperty);
         if (be != null)
            be.UpdateSource();
         be = TBOX_CLI_TEL.GetBindingExpression(TextBox.TextProperty);
         if (be != null)
            be.UpdateSource();
         be = TBOX_CLI_CELL.GetBindingExpression(TextBox.TextProperty);
         if (be != null)
            be.UpdateSource();

         // Same check for plate and description, again before their bindings push the new text.
         if (!IsNuova)
            {
            if ((TBOX_TARGA.Text != m_COMMESSA.Veicolo.Targa) ||
                (TBOX_VEI_DESCR.Text != m_COMMESSA.Veicolo.Descrizione))
               {
               ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_ALERT_CHNG_ANAG_VEI).AppendLine();
               }
            }
         be = TBOX_TARGA.GetBindingExpression(TextBox.TextProperty);
         if (be != null)
            be.UpdateSource();
         be = TBOX_COLORE.GetBindingExpression(TextBox.TextProperty);
         if (be != null)
            be.UpdateSource();
         be = TBOX_VEI_DESCR.GetBindingExpression(TextBox.TextProperty);
         if (be != null)
            be.UpdateSource();
         // With no paint type selected, the vehicle falls back to NessunaIndicazione.
         TouchItemBase TOUCHITEMBASE4TIPOSMLT = CB_TIPO_SMALTO.SelectedItem as TouchItemBase;
         if (TOUCHITEMBASE4TIPOSMLT != null)
            m_COMMESSA.Veicolo.TipoSmalto = (SmaltoTypes) TOUCHITEMBASE4TIPOSMLT.Tag;
         else
            m_COMMESSA.Veicolo.TipoSmalto = SmaltoTypes.NessunaIndicazione;
         // For a new in-progress job whose plate already has records in progress, answering No
         // sets DialogResult to true and returns without saving. Assigning DialogResult closes the
         // window.
         if (m_COMMESSA.IsLavorazioneInCorso && IsNuova && (App.ThisApp.HandleData.GetConsuntiviInLavorazioneCount(m_COMMESSA.Veicolo.Targa) > 0))
            if (OURMESSAGEBOX.Show(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_EXIST_CONS, MessageBoxButton.YesNo) == MessageBoxResult.No)
               {
               DialogResult = true;
               return;
               }
         if (IsNuova)
            if (!m_COMMESSA.Cliente.IsNew) // può capitare che mentre si preme sul pulsante OK il cliente venga locked da un altro utente nell'intervallo di tempo che è trascorso da quando la UI lo mostra in LavorazioneWnd
               {
               // The lock is always requested afresh. If another user holds it, the user is told,
               // and the code still continues to Save.
               m_COMMESSA.ResetInfoLocksCliente();
               DRAROTEC.Touch.Data.BLL.Instance.LockCliente(m_COMMESSA.Cliente, ref m_COMMESSA.m_LockInfos);
               if (m_COMMESSA.Cliente.IsLockedByAnotherUser)
                  {
                  stbld = new StringBuilder();
                  stbld.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CLIENTE_LOCKED.ToHTMLColoredLabel(App.ThisApp.MsgBoxTextColorName)).AppendHtmlLine().Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_DATA_WILL_NOT_SAVED.ToHTMLColoredLabel(App.ThisApp.MsgBoxTextColorName)).Append(m_COMMESSA.LockInfos.GetLockInfoHtmlText(App.ThisApp.InfoLabelColorName, App.ThisApp.InfoTextColorName));
                  OURMESSAGEBOX.Show(stbld.ToString(), MessageBoxButton.OK);
                  }
               }
         // Only a successful save makes m_COMMESSA the selected job for the rest of the
         // application.
         var boolRes = App.ThisApp.HandleData.Save(m_COMMESSA, ResultMessage, true);
         if (boolRes)
            {
            App.ThisApp.CommessaSel = m_COMMESSA;
            }

         // The client lock taken above is released whether or not the save succeeded.
         if (IsNuova)
            {
            if (m_COMMESSA.Cliente.IsLockedByMe)
               DRAROTEC.Touch.Data.BLL.Instance.UnlockCliente(m_COMMESSA.Cliente);
            }

         if (boolRes)
            {
            // Defaults to true, so the block below always runs for a new job or when no items were
            // deleted. Only an existing job with deleted items asks for confirmation. After a No,
            // the block runs only if something was added or modified.
            Boolean bDoDelAllVoci = true;
            if (m_COMMESSA.SchedaLavori.VociSchedaLavori.HasVociDeleted() && !IsNuova)
               bDoDelAllVoci = OURMESSAGEBOX.Show(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_DEL_VOCI, MessageBoxButton.YesNo) == MessageBoxResult.Yes;

            if (bDoDelAllVoci || m_COMMESSA.SchedaLavori.IsModified || m_COMMESSA.SchedaLavori.VociSchedaLavori.HasVociNewOrModified())
               {
               m_COMMESSA.SchedaLavori.IsModified = false;
               // This assignment replaces, rather than combines with, the earlier result. The item
               // save and the recalculation update are then AND-ed into it.
               if (m_COMMESSA.Veicolo.IsModified)
                  boolRes = App.ThisApp.HandleData.UpdateVeicolo(m_COMMESSA.Veicolo, ResultMessage);
               boolRes &= App.ThisApp.HandleData.SaveVociSchedaLavori(m_COMMESSA, bDoDelAllVoci, ResultMessage);
               boolRes &= App.ThisApp.HandleData.UpdateStatoRicalcoloSchedaLavori(m_COMMESSA, ResultMessage);
               }
            }

         // For a new job with predefined items, the item list is replaced by one built from those
         // items. Each item gets the client's or the ordinary VAT code and rate, OpeKey 0, the
         // job's DocCod and IsNew. The list is saved with the delete flag false.
         if (boolRes && IsNuova && (m_VociCinquestelleSoloPredefinite.Count > 0))
            {
            App.ThisApp.HandleData.SetIvaCliente(m_COMMESSA.Cliente);
            var VOCISCHLAV = new VociSchedaLavori(m_VociCinquestelleSoloPredefinite);
            m_COMMESSA.SchedaLavori.VociSchedaLavori = VOCISCHLAV;
            foreach (VoceSchedaLavori VOCESCHLAV in m_COMMESSA.SchedaLavori.VociSchedaLavori)
               {
               if (VOCESCHLAV == null)
                  continue;
               VOCESCHLAV.VocAliqIva = App.ThisApp.HandleData.IvaClienteOrOrdinaria.Aliquota;
               VOCESCHLAV.OpeKey = 0;
               VOCESCHLAV.IvaCod = App.ThisApp.HandleData.IvaClienteOrOrdinaria.IvaCod;
               VOCESCHLAV.DocCod = m_COMMESSA.SchedaLavori.DocCod;
               VOCESCHLAV.IsNew = true;
               }
            boolRes = App.ThisApp.HandleData.SaveVociSchedaLavori(m_COMMESSA, false, ResultMessage);
            }

         // With analytic differentiation, the selected terminal's operator flags are stored first.
         // Every assignment for this DocCod is then deleted, and each operator's list is saved
         // again. A null operator or a failed save stops the loop with boolRes false.
         if (boolRes && App.ThisApp.HandleData.DifferenziazioneCorrente.IsDiffAnalitica)
            {
            Terminale TERMINALE = LB_TERMINALI.SelectedItem as Terminale;
            if (TERMINALE != null)
               MemCorrStatus(ref TERMINALE);
            boolRes = App.ThisApp.HandleData.DeleteCorrId(DRAROTEC.Touch.Data.Utility.DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.AssociazioniTerminaleLavoro, CorrAssociazioneTypes.TerminaleOperaioLavoroEffettivo, String.Empty, String.Empty, m_COMMESSA.SchedaLavori.DocCod), ResultMessage);
            foreach (Operaio2 OPERAIO in App.ThisApp.HandleData.OperaiList)
               {
               if (OPERAIO == null)
                  {
                  boolRes = false;
                  break;
                  }
               if (OPERAIO.LavorazioniPerOperaioPerTerminale.Count > 0)
                  {
                  // For a new job, each assignment gets the DocCod read from the job after Save.
                  if (IsNuova)
                     {
                     foreach (CCorrispondenzaId CORRID in OPERAIO.LavorazioniPerOperaioPerTerminale)
                        {
                        if (CORRID != null)
                           CORRID.CorrId2 = m_COMMESSA.SchedaLavori.DocCod;
                        }
                     }
                  boolRes = App.ThisApp.HandleData.Save(OPERAIO.LavorazioniPerOperaioPerTerminale, ResultMessage);
                  if (!boolRes)
                     break;
                  }
               }
            }

         IsOkAltraClicked = OURCMDBTN.Name == "BTN_OK_ALTRA";
         // Assigning DialogResult closes the window, so photo saving is awaited after it has
         // closed. Any failure is still recorded in ResultMessage.
         DialogResult = boolRes;
         if (boolRes)
            boolRes = await DRAROTEC.Touch.Data.BLL.Instance.DoSaveFotoAsync(m_COMMESSA, ResultMessage, true);

         // A generic failure text is added only when no step left a more specific message.
         if (!boolRes && (ResultMessage.Length == 0))
            ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED);
         }
      /// <summary>
      /// Marks every terminal as having assignments, by flag only; nothing is saved until OK.
      /// </summary>
      private void BTN_SEL_ALL_TERM_Click (object sender, RoutedEventArgs e)
         {
         foreach (Terminale TERMINALE in LB_TERMINALI.Items)
            TERMINALE.HaCorrispondenze = true;
         }
      /// <summary>
      /// Clears the flag on every terminal, by flag only; nothing is saved until OK.
      /// </summary>
      private void BTN_DESEL_ALL_TERM_Click (object sender, RoutedEventArgs e)
         {
         foreach (Terminale TERMINALE in LB_TERMINALI.Items)
            TERMINALE.HaCorrispondenze = false;
         }
      /// <summary>
      /// Selects every operator in the list; nothing is saved until OK.
      /// </summary>
      private void BTN_SEL_ALL_OPE_Click (object sender, RoutedEventArgs e)
         {
         LB_OPERAI.SelectAll();
         }
      /// <summary>
      /// Clears the operator selection; nothing is saved until OK.
      /// </summary>
      private void BTN_DESEL_ALL_OPE_Click (object sender, RoutedEventArgs e)
         {
         LB_OPERAI.UnselectAll();
         }
      /// <summary>
      /// Before switching, the previously selected terminal's operator flags are stored through
      /// MemCorrStatus. For example, moving from index 0 to index 2 stores terminal 0's flags and
      /// remembers 2. The operator list is then emptied and refilled, ordered by the new terminal's
      /// flags, and the header and Info are refreshed.
      /// </summary>
      private void LB_TERMINALI_SelectionChanged (object sender, SelectionChangedEventArgs e)
         {
         e.Handled = true;
         Terminale TERMINALE = LB_TERMINALI.SelectedItem as Terminale;
         if (TERMINALE == null) return;
         if (m_iPrevSelectedIndex >= 0)
            if (m_iPrevSelectedIndex != LB_TERMINALI.SelectedIndex)
               {
               Terminale TERMINALE_PREV = LB_TERMINALI.Items[m_iPrevSelectedIndex] as Terminale;
               MemCorrStatus(ref TERMINALE_PREV);
               }
         m_iPrevSelectedIndex = LB_TERMINALI.SelectedIndex;
         if (LB_OPERAI != null)
            {
            LB_OPERAI.ItemsSource = new Collection<Operaio2>();
            App.ThisApp.HandleData.OperaiList.SetHaCorrispondenzeStatus(CorrAssociazioneTypes.TerminaleOperaioLavoroEffettivo, TERMINALE.TermCod.ToString(), m_COMMESSA.SchedaLavori.DocCod);
            LB_OPERAI.ItemsSource = App.ThisApp.HandleData.GetOperaiOrderedByCorrStatus();
            }
         TXTBLK_HEADER_OPE.SetText(DRAROTEC.Touch.Resources.Properties.Resources.APPLBL_TIT_OPEXLAV, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, TERMINALE.ItemDescr);
         OnPropertyChanged("Info");
         }

      private void LAVORAZIONE_WINDOW_ContentRendered (Object sender, EventArgs e)
         {
         // After the first render the window stops sizing to its content, so later content changes
         // don't resize it.
         SizeToContent = SizeToContent.Manual;
         }
      private void CB_TIPOLAV_SelectionChanged (Object sender, SelectionChangedEventArgs e)
         {
         // The department list follows the selected type on every type change.
         SetCbRepartiSelectedItem();
         }
      private void CB_REPARTI_Loaded (Object sender, RoutedEventArgs e)
         {
         // Applies the same selection once the department combo exists, covering type changes that
         // happened before it loaded.
         SetCbRepartiSelectedItem();
         }
      /// <summary>
      /// For a new job only, editing keys, letters and digits restart the vehicle search. The
      /// vehicle description and paint type are cleared. A search runs only from two characters on:
      /// typing "A" just closes the popup, and "AB" searches. The popup opens only when results
      /// were found.
      /// </summary>
      private void TBOX_TARGA_KeyUp (Object sender, KeyEventArgs e)
         {
         if (!IsNuova)
            return;
         if ((e.Key == Key.Space) ||
             (e.Key == Key.Back) ||
             (e.Key == Key.Cancel) ||
             (e.Key == Key.Delete) ||
             ((e.Key >= Key.D0) && (e.Key <= Key.D9)) ||
             ((e.Key >= Key.A) && (e.Key <= Key.Z)) ||
             ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9)))
            {
            IsExistingVei = false;
            TBOX_VEI_DESCR.Text = String.Empty;
            CB_TIPO_SMALTO.SelectedIndex = -1;
            m_VEICOLI.Clear();
            if (TBOX_TARGA.Text.Length > 1)
               App.ThisApp.HandleData.LoadVeicoli(TBOX_TARGA.Text, m_VEICOLI, ResultMessage);
            if (m_VEICOLI.Count > 0)
               LB_VEICOLI.DataContext = m_VEICOLI;
            POPUP_VEICOLI.IsOpen = (m_VEICOLI.Count > 0);
            }
         }
      /// <summary>
      /// For a new job only, the same pattern as the plate search applies, with a different key
      /// set: Shift+D6 and Oem1 to Oem7 count as typing, digits don't. Name and phone fields are
      /// cleared on each such key.
      /// </summary>
      private void TBOX_CLI_COGNOME_KeyUp (Object sender, KeyEventArgs e)
         {
         if (!IsNuova)
            return;
         if ((e.Key == Key.Space) ||
             (e.Key == Key.Back) ||
             (e.Key == Key.Cancel) ||
             (e.Key == Key.Delete) ||
              (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && (e.Key == Key.D6) ||
             ((e.Key >= Key.Oem1) && (e.Key <= Key.Oem7)) ||
             ((e.Key >= Key.A) && (e.Key <= Key.Z)))
            {
            IsExistingCli = false;
            TBOX_CLI_NOME.Text = String.Empty;
            TBOX_CLI_TEL.Text = String.Empty;
            TBOX_CLI_CELL.Text = String.Empty;
            m_CLIENTI.Clear();
            if (TBOX_CLI_COGNOME.Text.Length > 1)
               App.ThisApp.HandleData.LoadClienti(TBOX_CLI_COGNOME.Text, m_CLIENTI, ResultMessage, false);
            if (m_CLIENTI.Count > 0)
               LB_CLIENTI.DataContext = m_CLIENTI;
            POPUP_CLIENTI.IsOpen = (m_CLIENTI.Count > 0);
            }
         }
      /// <summary>
      /// Picking a client sets it on both the vehicle and the job, marks the client as existing and
      /// closes the popup. This is ignored when editing an existing job.
      /// </summary>
      private void LB_CLIENTI_SelectionChanged (Object sender, SelectionChangedEventArgs e)
         {
         e.Handled = true;
         Cliente2 CLIENTE = LB_CLIENTI.SelectedItem as Cliente2;
         if (CLIENTE == null || !IsNuova)
            return;
          
         IsExistingCli = true;
         POPUP_CLIENTI.IsOpen = false;
         m_COMMESSA.Veicolo.Cliente = CLIENTE;
         m_COMMESSA.Cliente = CLIENTE;
         }

      /// <summary>
      /// Picking a vehicle also takes its client. Both flags become true, and the paint type combo
      /// is re-matched to the new vehicle.
      /// </summary>
      private void LB_VEICOLI_SelectionChanged (Object sender, SelectionChangedEventArgs e)
         {
         e.Handled = true;
         Veicolo2 VEICOLO = LB_VEICOLI.SelectedItem as Veicolo2;
         if (VEICOLO == null || !IsNuova)
            return;

         IsExistingVei = true;
         POPUP_VEICOLI.IsOpen = false;
         IsExistingCli = true;
         m_COMMESSA.Veicolo = VEICOLO;
         m_COMMESSA.Cliente = VEICOLO.Cliente;
         SetCbTipoSmaltoSelectedItem();
         }

      /// <summary>
      /// Touching an empty cube combo fills it with a hint and arms m_bStartEnterCuboMText.
      /// </summary>
      private void CB_CUBOMGN_TouchUp (Object sender, TouchEventArgs e)
         {
         if (CB_CUBOMGN.Text.Length == 0)
            {
            m_bStartEnterCuboMText = true;
            CB_CUBOMGN.Text = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_SEL_CUBOM_HINT;
            }
         }

      /// <summary>
      /// The first typed character after the hint clears it, then the character is entered
      /// normally.
      /// </summary>
      private void CB_CUBOMGN_PreviewTextInput (Object sender, TextCompositionEventArgs e)
         {
         if (m_bStartEnterCuboMText)
            {
            m_bStartEnterCuboMText = false;
            CB_CUBOMGN.Text = String.Empty;
            }
         }
      /// <summary>
      /// Opens the photo gallery repeatedly while WND.LiveAgain is true. The finally block
      /// overwrites bGoAgain with LiveAgain, so the values set in try and catch only matter through
      /// it. An ArgumentOutOfRangeException sets LiveAgain, so the gallery reopens after the
      /// message.
      /// </summary>
      private void BTN_FOTO_Click (Object sender, RoutedEventArgs e)
         {
         Boolean bGoAgain;
         do
            {
            var WND = new FotoGalleryWnd(App.ThisApp.HandleData, m_COMMESSA, App.ThisApp.ScalingFactor, String.Empty, true);
            try
               {
               if (!WND.HasErrorsOnInit)
                  {
                  WND.Owner = this;
                  Blur(true);
                  WND.ShowDialog();
                  }
               bGoAgain = false;
               }
            catch (System.Reflection.TargetInvocationException ex) // elusione tentativo di importazione foto nonostante il divieto di UAC (PremiumSoft.NavigationButtons.Common.dll.Win7-x86)
               {
               ResultMessage.Append(ex.Message);
               bGoAgain = false;
               }
            catch (ArgumentOutOfRangeException ex)
               {
               ExceptionsLogManager.WriteLog(ex, Assembly.GetExecutingAssembly().FullName);
               WND.LiveAgain = true;
               ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_NO_IMPORT_FOTO);
               bGoAgain = false;
               }
            catch (OutOfMemoryException)
               {
               ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_OUTOFMEMORY_EXCEPTION);
               bGoAgain = false;
               }
            finally
               {
               // A gallery that was never shown, or that ended with an exception, has no
               // DialogResult and is closed here. The blur is always removed and any gallery
               // messages are shown on each pass.
               if (!WND.DialogResult.HasValue)
                  WND.Close();
               Blur(false);
               Mouse.OverrideCursor = Cursors.Arrow; // fix per l'errore di Wpf che lascia i cursori di Load & Wait
               bGoAgain = WND.LiveAgain;
               if (WND.HasMessages)
                  OURMESSAGEBOX.Show(WND.Messages, MessageBoxButton.OK);
               }
            }
         while (bGoAgain);

         DoTabItemEnabledWorkAround();
         }

      private void BTN_SCHEDALAV_Click (object sender, RoutedEventArgs e)
         {
         // The work sheet is editable only when neither the job nor its vehicle is locked by
         // another user.
         var bEditable = !m_COMMESSA.IsLockedPraticaByAnotherUser && !m_COMMESSA.IsLockedVeicoloByAnotherUser;
         SchedaLavoriWnd SCHEDALAVORIWND = new SchedaLavoriWnd(App.ThisApp.HandleData, m_COMMESSA, bEditable, App.ThisApp.ScalingFactor, true, true, false);
         SCHEDALAVORIWND.Owner = this;
         Blur(true);
         SCHEDALAVORIWND.ShowDialog();
         Blur(false);
         // Any message the work sheet produced is shown, and the tabs are re-enabled afterwards.
         if (SCHEDALAVORIWND.GetResMsg().Length > 0)
            OURMESSAGEBOX.Show(SCHEDALAVORIWND.GetResMsg().ToString(), MessageBoxButton.OK);
         DoTabItemEnabledWorkAround();
         }
      #endregion
      }
   }
