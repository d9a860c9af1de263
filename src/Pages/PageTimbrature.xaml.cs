/*
 * Shows a grid of OraBadge pairs loaded through App.ThisApp.HandleData and lets the user filter,
 * edit, delete, archive and save them. Filters live in the shared FiltriTimbrature object and are
 * applied from a popup. Each reload goes through LoadOreBadgeDaAssegnare, and each save goes
 * through DoSave. The HasNew, HasModified and HasDeleted flags are set by the grid event handlers.
 * Reloading, changing the filter or leaving the page asks the user first while any of them is set.
 * Command buttons are dispatched by name in OnCmdBtnClick, and row banding colours are recomputed
 * on the dispatcher after loads, sorts and collection changes.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Resources.Properties;
using DRAROTEC.Data;
using DRAROTEC.Windows;

using Res = DRAROTEC.Touch.Resources.Properties.Resources;
using Xceed.Wpf.DataGrid;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for PageTimbrature.xaml
    /// </summary>
    public partial class PageTimbrature : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// The grid's template scroll viewer. The sort handler looks it up the first time it runs
        /// and reuses it to scroll back to the top after each sort change.
        /// </summary>
        private ScrollViewer m_ScrollViewer;
        /// <summary>
        /// Which key the alternating row colours follow: DoInizio bands by the date of Inizio, and
        /// DoOperatore bands by OpeCod. DoNothing and UnDo both make ElabItem clear the row
        /// brushes.
        /// </summary>
        private enum AlternateRowBackgroundActions { DoNothing, DoInizio, DoOperatore, UnDo}
        /// <summary>
        /// Only the sort-description handler changes this, based on the first sort column. It
        /// starts as DoNothing, so there is no banding until the grid is sorted on one of the two
        /// key fields.
        /// </summary>
        private AlternateRowBackgroundActions m_AlternateRowBackgroundActions;

        /// <summary>
        /// The row processed just before the current one. It is shared by the queued ElabItem
        /// calls, so SetAlternateRowBackground must reset it before each pass; otherwise the
        /// banding would carry on from the last row of the previous pass.
        /// </summary>
        private OraBadge m_prevItem; // used in ElabItem

        /// <summary>
        /// Stored in the shared FiltriTimbrature, so the value outlives this page. A change raises
        /// the three Is... properties so that mode-dependent bindings refresh; setting the same
        /// value raises nothing.
        /// </summary>
        public int FilterBySelectedIndex
        {
            get { return App.ThisApp.HandleData.FiltriTimbrature.FilterBySelectedIndex; }
            set
            {
                if (App.ThisApp.HandleData.FiltriTimbrature.FilterBySelectedIndex != value)
                {
                    App.ThisApp.HandleData.FiltriTimbrature.FilterBySelectedIndex = value;
                    OnPropertyChanged("IsGestioneTimbraturePresenza");
                    OnPropertyChanged("IsGestioneTimbratureLavorazioni");
                    OnPropertyChanged("IsGestioneTimbratureOreAzienda");
                }
            }
        }

        /// <summary>
        /// 0, 1 and 2 select the three modes. Any other index makes all three properties false.
        /// </summary>
        public bool IsGestioneTimbraturePresenza { get { return FilterBySelectedIndex == 0; } }
        public bool IsGestioneTimbratureLavorazioni { get { return FilterBySelectedIndex == 1; } }
        public bool IsGestioneTimbratureOreAzienda { get { return FilterBySelectedIndex == 2; } }

        private Xceed.Wpf.DataGrid.InsertionRow m_InsertionRow;

        private int m_iRowLoaded;
        /// <summary>
        /// Set after each successful load. It also raises DescrizioneCount, because that text is
        /// derived from this count.
        /// </summary>
        public int RowLoaded
        {
            get { return m_iRowLoaded; }
            set
            {
                if (m_iRowLoaded != value)
                {
                    m_iRowLoaded = value;
                    OnPropertyChanged("RowLoaded");
                    OnPropertyChanged("DescrizioneCount");
                }
            }
        }

        /// <summary>
        /// RowLoaded 1 gives "(Elencata 1 coppia di timbrature)" and RowLoaded 3 gives "(Elencate 3
        /// coppie di timbrature)". Zero gives an empty string.
        /// </summary>
        public string DescrizioneCount
        {
            get
            {
                StringBuilder strBldr = new System.Text.StringBuilder();
                if (RowLoaded > 0)
                {
                    strBldr.Append("(Elencat")
                        .Append(RowLoaded == 1 ? "a " : "e ")
                        .Append(RowLoaded.ToString())
                        .Append(" coppi")
                        .Append(RowLoaded == 1 ? "a" : "e")
                        .Append(" di timbrature)");
                }
                return strBldr.ToString();
            }
        }

        /// <summary>
        /// Dirty flags set by the grid handlers. They are cleared on every load and successful
        /// save, and ContinueWithoutSavingCurrentModified checks them.
        /// </summary>
        public bool HasNew { get; set; }
        public bool HasModified { get; set; }
        public bool HasDeleted { get; set; }

        /// <summary>
        /// Re-entry guard for the filter combo. When the handler reverts the selection in code, the
        /// nested call sees false, skips all work and sets the flag back to true.
        /// </summary>
        private bool m_bHandleCbFilterBySelection = true;

        /// <summary>
        /// Mirrors whether the filter popup is open, for the toggle button. The Closed handler
        /// resets it, so after the popup closes by any other route the next click opens it again.
        /// </summary>
        bool m_bPopUpFiltriIsOpen;

        /// <summary>
        /// The page is its own DataContext, so the XAML binds to the properties here. Clicks from
        /// child OurCmdButton controls bubble up to OnCmdBtnClick.
        /// </summary>
        public PageTimbrature()
        {
            HasDeleted = HasModified = HasNew = false;
            m_AlternateRowBackgroundActions = AlternateRowBackgroundActions.DoNothing;

            InitializeComponent();

            DataContext = this;

            AddHandler(DRAROTEC.Touch.Windows.Controls.UserControls.OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string strPropName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropName));
            }
        }

        /// <summary>
        /// Queues one ElabItem call per non-null item at ApplicationIdle priority, so colouring
        /// runs after pending layout work and in item order. Whether banding applies is fixed when
        /// the calls are queued. Which key is compared is read from the field as each call runs. An
        /// empty grid returns before m_prevItem is reset and leaves all brushes alone.
        /// </summary>
        private void SetAlternateRowBackground()
        {
            if (XCEED_DATAGRID.Items.Count == 0)
            {
                return;
            }

            bool bDoAlternateRowBackground = m_AlternateRowBackgroundActions == AlternateRowBackgroundActions.DoInizio ||
                         m_AlternateRowBackgroundActions == AlternateRowBackgroundActions.DoOperatore;
            m_prevItem = null;

            Action<OraBadge, bool> elabItemAction = ElabItem;
            foreach (OraBadge currItem in XCEED_DATAGRID.Items)
            {
                if (currItem != null)
                {
                    XCEED_DATAGRID.Dispatcher.BeginInvoke(elabItemAction,
                        System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                        currItem, bDoAlternateRowBackground);
                }
            }
        }

        /// <summary>
        /// The first row of a pass gets the first brush, and each later row keeps its predecessor's
        /// brush unless the key changes, in which case it swaps. With DoInizio, rows on days A, A,
        /// B, C get First, First, Second, First. A row with no Inizio, or whose predecessor has
        /// none, keeps the predecessor's brush.
        /// </summary>
        private void ElabItem(OraBadge currItem, bool bDoAlternateRowBackground)
        {
            if (!bDoAlternateRowBackground)
            {
                currItem.DataRowBackgroundBrush = null;
                return;
            }
            if (m_prevItem == null)
            {
                currItem.DataRowBackgroundBrush = App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush;
            }
            else
            {
                bool bDiffDovrebbeFunzionareLoStesso = false;

                if (currItem.Inizio != null)
                {
                    if (m_prevItem.Inizio != null)
                    {
                        bDiffDovrebbeFunzionareLoStesso = (m_AlternateRowBackgroundActions == AlternateRowBackgroundActions.DoInizio &&
                                                           currItem.Inizio.Value.Date != m_prevItem.Inizio.Value.Date) ||
                                                          (m_AlternateRowBackgroundActions == AlternateRowBackgroundActions.DoOperatore &&
                                                           currItem.OpeCod != m_prevItem.OpeCod);
                    }
                }
                if (bDiffDovrebbeFunzionareLoStesso)
                {
                    // Compares brush references, not colours. A predecessor holding any brush
                    // other than the current first brush, including null, makes this row take the
                    // first brush.
                    if (m_prevItem.DataRowBackgroundBrush == App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush)
                    {
                        currItem.DataRowBackgroundBrush = App.ThisApp.HandleData.FiltriTimbrature.SecondDataRowBackgroundBrush;
                    }
                    else
                    {
                        currItem.DataRowBackgroundBrush = App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush;
                    }
                }
                else
                {
                    currItem.DataRowBackgroundBrush = m_prevItem.DataRowBackgroundBrush;
                }
            }
            m_prevItem = currItem;
        }

        /// <summary>
        /// Returns true when nothing is pending or the user answers Yes to the pending-changes
        /// prompt. Only an explicit No returns false, and callers treat false as "abort this reload
        /// or navigation".
        /// </summary>
        private bool ContinueWithoutSavingCurrentModified()
        {
            bool bContinua = true;
            if ((this.HasNew || this.HasModified || this.HasDeleted))
            {
                if (MessageBoxResult.No == App.ThisAppMainWnd.OurMessageBox(Res.USRMSGTXT_ALERT_PENDING_MODIFIED, MessageBoxButton.YesNo))
                {
                    bContinua = false;
                }
            }
            return bContinua;
        }

        /// <summary>
        /// The dirty flags are cleared before loading, so pending edits are considered gone whether
        /// or not the load succeeds. HandleData reports the row count and any message text through
        /// the out and builder arguments.
        /// </summary>
        private void LoadOreBadgeDaAssegnare()
        {
            StringBuilder strBldr = new StringBuilder();
            int iRowsLoaded;
            this.HasDeleted = this.HasModified = this.HasNew = false;

            if (!App.ThisApp.HandleData.LoadOreBadgeDaAssegnare(true, out iRowsLoaded, strBldr))
            {
                // A failed load with no message text is silent and leaves RowLoaded and the
                // banding as they were.
                if (strBldr.Length > 0)
                {
                    App.ThisAppMainWnd.OurMessageBox(strBldr.ToString(), MessageBoxButton.OK);
                    return;
                }
            }
            else
            {
                RowLoaded = iRowsLoaded;
                // Makes the filter summary text block re-read its bound value after the load. A
                // text block without a binding is skipped.
                BindingExpression binding = TXTBLK_DETT_FILTRI.GetBindingExpression(TextBlock.TextProperty);
                if (binding != null)
                {
                    binding.UpdateTarget();
                }
                // Inizio Gestione Colore alternato
                SetAlternateRowBackground();
                // Fine Gestione Colore alternato
            }
        }
        /// <summary>
        /// Checks for pending changes, validates the date range, then reloads. The popup is closed
        /// while the pending-changes prompt is shown and reopened when the user goes on. A No
        /// leaves it closed and loads nothing.
        /// </summary>
        private void ElabComandoApplica()
        {
            if ((this.HasNew || this.HasModified || this.HasDeleted))
            {
                POPUP_FILTRI_TIMB.IsOpen = false;
                if (!ContinueWithoutSavingCurrentModified())
                {
                    return;
                }
                POPUP_FILTRI_TIMB.IsOpen = true;
            }

            StringBuilder strBldr = new StringBuilder();

            // A positive CompareShortDateTo means the Da date is after the A date. The warning's
            // placeholder is then replaced with a line naming both date fields.
            if (App.ThisApp.HandleData.FiltriTimbrature.DaDataInizio.CompareShortDateTo(App.ThisApp.HandleData.FiltriTimbrature.ADataInizio) > 0)
            {
                strBldr.Append(Res.USRMSGTXT_AVV_DATE_INCOERENTI);
                StringBuilder strBldrDate = new System.Text.StringBuilder();
                if (App.ThisApp.HandleData.FiltriTimbrature.DaDataInizio.CompareShortDateTo(App.ThisApp.HandleData.FiltriTimbrature.ADataInizio) > 0)
                {
                    strBldrDate.AppendLine()
                               .Append("Da ").Append(Res.APPSTR_DATA_ENTR)
                               .Append("-")
                               .Append("A ").Append(Res.APPSTR_DATA_ENTR);
                }
                strBldr.Replace(Res.APPSTR_PLACEHOLDER_PARAM1, strBldrDate.ToString());
            }

            if (strBldr.Length > 0)
            {
                POPUP_FILTRI_TIMB.IsOpen = false;
                App.ThisAppMainWnd.OurMessageBox(strBldr.ToString(), MessageBoxButton.OK);
                POPUP_FILTRI_TIMB.IsOpen = true;
                // After the warning, focus returns to the Da date picker inside the reopened popup
                // so the range can be corrected. Nothing is loaded in this case.
                FocusManager.SetFocusedElement(POPUP_FILTRI_TIMB, DTPKR_DA_DTINIZIO);
                return;
            }

            // The popup is closed before loading, so any message from the load appears with the
            // popup already shut.
            POPUP_FILTRI_TIMB.IsOpen = false;
                LoadOreBadgeDaAssegnare();
            if (strBldr.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(strBldr.ToString(), MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// The three saves are chained with &amp;&amp;, so a failed save skips the ones after it,
        /// and all of them write their messages into one builder. The OK button passes null lists,
        /// while archiving passes the built lists. The grid is reloaded whenever the badge save
        /// reports bNeedUpdate or either list has entries, even if a save failed. All collected
        /// text is shown in one message box, with the success text last.
        /// </summary>
        private void DoSave(List<OraPresenza> ORE_PRE, List<OraAzienda> ORE_AZI)
        {
            StringBuilder strBldr = new StringBuilder();
            bool bNeedUpdate = false;
            if (App.ThisApp.HandleData.SaveOreBadge(out bNeedUpdate, strBldr) &&
                App.ThisApp.HandleData.SaveOrePre(ORE_PRE, strBldr) &&
                App.ThisApp.HandleData.SaveOreAzi(ORE_AZI, strBldr))
            {
                strBldr.AppendLine()
                       .Append(Res.USRMSGTXT_MEM_OK);
                // The dirty flags are cleared only when every save succeeded: after a failure the
                // edits stay pending, and OK or leaving the page asks again.
                this.HasDeleted = this.HasModified = this.HasNew = false;
            }
            if (bNeedUpdate ||
               (ORE_PRE != null && ORE_PRE.Count > 0) ||
               (ORE_AZI != null && ORE_AZI.Count > 0))
            {
                LoadOreBadgeDaAssegnare();
            }
            if (strBldr.Length > 0)
            {
                App.ThisAppMainWnd.OurMessageBox(strBldr.ToString(), MessageBoxButton.OK);
            }
        }


        /// <summary>
        /// Any insertion-row edit in progress is cancelled before the pending-changes check. On
        /// Yes, the context menu's first item is updated and the list reloads. On No, the previous
        /// selection is restored, or the selection is cleared if there was none.
        /// </summary>
        private void CB_FILTER_BY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bHandleCbFilterBySelection)
            {
                if (m_InsertionRow != null)
                {
                    if (m_InsertionRow.IsBeingEdited)
                    {
                        m_InsertionRow.CancelEdit();
                    }
                }
                if (ContinueWithoutSavingCurrentModified())
                {
                    // Archiving is disabled while the list shows lavorazioni pairs. The menu is taken from the
                    // resources: its named items exist only once WPF has created it.
                    ((MenuItem)((ContextMenu)FindResource("XCEED_DG_CELL_CONTEXT_MENU")).Items[0]).IsEnabled =
                        !App.ThisApp.HandleData.FiltriTimbrature.IsGestioneTimbratureLavorazioni;
                    LoadOreBadgeDaAssegnare();
                }
                else
                {
                    // Setting SelectedItem below raises SelectionChanged again. With the flag
                    // false, that nested call does no work and only sets the flag back to true.
                    m_bHandleCbFilterBySelection = false;
                    if (e.RemovedItems.Count > 0)
                    {
                        this.CB_FILTER_BY.SelectedItem = e.RemovedItems[0];
                    }
                    else
                    {
                        this.CB_FILTER_BY.SelectedItem = null;
                    }
                    return;
                }
            }
            m_bHandleCbFilterBySelection = true;
        }


        /// <summary>
        /// Hooks handlers on the grid's DataGridCollectionView for sort-description and item
        /// changes. The grid's ItemsSource must already be that view type here, or these casts
        /// fail. The last saved sort column and direction are then reapplied to the grid.
        /// </summary>
        private void PAGE_TIMBRATURE_Initialized(object sender, EventArgs e)
        {
            ((INotifyCollectionChanged)(this.XCEED_DATAGRID.ItemsSource as Xceed.Wpf.DataGrid.DataGridCollectionView).SortDescriptions).CollectionChanged +=
                new NotifyCollectionChangedEventHandler(XCEED_DATAGRID_SortDescriptionCollectionChanged);

            ((INotifyCollectionChanged)(this.XCEED_DATAGRID.ItemsSource as Xceed.Wpf.DataGrid.DataGridCollectionView)).CollectionChanged +=
                new NotifyCollectionChangedEventHandler(XCEED_DATAGRID_ItemsCollectionChanged);

            // The sort handler empties this name on every change and refills it only for an added
            // sort that has a property name, so an empty name means there is no sort to restore.
            if (App.ThisApp.HandleData.FiltriTimbrature.SortDescriptionPropertyName.Length > 0)
            {
                SortDescription sortDescr = new SortDescription(
                    App.ThisApp.HandleData.FiltriTimbrature.SortDescriptionPropertyName,
                    App.ThisApp.HandleData.FiltriTimbrature.SortDescriptionDirection);
                XCEED_DATAGRID.Items.SortDescriptions.Add(sortDescr);
            }
        }

        /// <summary>
        /// Dispatches by button Name. Refresh and back are left unhandled so they keep bubbling,
        /// unless the user declines the pending-changes prompt. Buttons not in the list are
        /// ignored. The rest are marked handled here: apply filters, reset filters, cycle colours,
        /// cancel, and OK, which saves or goes back.
        /// </summary>
        private void OnCmdBtnClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is Windows.Controls.UserControls.OurCmdButton))
            {
                return;
            }
            Windows.Controls.UserControls.OurCmdButton m_TheCmdButton = e.OriginalSource as Windows.Controls.UserControls.OurCmdButton;

            // A declined prompt marks the event handled, so the click stops bubbling at this page.
            if (m_TheCmdButton.Name == "BTN_REFRESH" || m_TheCmdButton.Name == "BTN_BACK_OPERAI")
            {
                if (!ContinueWithoutSavingCurrentModified())
                {
                    e.Handled = true;
                }
                return;
            }
            if (m_TheCmdButton.Name != "BTN_TIMBRATURE_OK" &&
                m_TheCmdButton.Name != "BTN_TIMBRATURE_ANNULLA" &&
                m_TheCmdButton.Name != "BTN_SWITCH_ALTERNATEROW_BGND" &&
                m_TheCmdButton.Name != "BTN_FILTRI_TIMB_PREDEF" &&
                m_TheCmdButton.Name != "BTN_APPLICA_FILTRI_TIMB")
            {
                return;
            }

            e.Handled = true;

            if (m_TheCmdButton.Name == "BTN_APPLICA_FILTRI_TIMB")
            {
                ElabComandoApplica();
                return;
            }
            else if (m_TheCmdButton.Name == "BTN_FILTRI_TIMB_PREDEF")
            {
                App.ThisApp.HandleData.FiltriTimbrature.ResetFiltri();
                return;
            }
            else if (m_TheCmdButton.Name == "BTN_SWITCH_ALTERNATEROW_BGND")
            {
                // Cycles Transparent → PaleTurquoise/LawnGreen → Gold/Yellow → Lavender/Thistle →
                // Transparent, matching by colour rather than by brush instance. This happens only
                // while banding is active; otherwise the click changes nothing. A first brush of
                // any other colour matches no branch and is kept, but the rows are still
                // recoloured.
                if (m_AlternateRowBackgroundActions == AlternateRowBackgroundActions.DoInizio ||
                     m_AlternateRowBackgroundActions == AlternateRowBackgroundActions.DoOperatore)
                {
                    // Inizio
                    if (App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush.Color == Brushes.Transparent.Color)
                    {
                        App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush = Brushes.PaleTurquoise;
                        App.ThisApp.HandleData.FiltriTimbrature.SecondDataRowBackgroundBrush = Brushes.LawnGreen;
                    }
                    else if (App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush.Color == Brushes.PaleTurquoise.Color)
                    {
                        App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush = Brushes.Gold;
                        App.ThisApp.HandleData.FiltriTimbrature.SecondDataRowBackgroundBrush = Brushes.Yellow;
                    }
                    else if (App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush.Color == Brushes.Gold.Color)
                    {
                        App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush = Brushes.Lavender;
                        App.ThisApp.HandleData.FiltriTimbrature.SecondDataRowBackgroundBrush = Brushes.Thistle;
                    }
                    else if (App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush.Color == Brushes.Lavender.Color)
                    {
                        App.ThisApp.HandleData.FiltriTimbrature.FirstDataRowBackgroundBrush = Brushes.Transparent;
                        App.ThisApp.HandleData.FiltriTimbrature.SecondDataRowBackgroundBrush = Brushes.Transparent;
                    }
                    // Fine

                    SetAlternateRowBackground();
                }
                return;
            }

            // Cancel discards the edits by reloading and then goes back through the back button.
            // If the user declines, the page stays as it is, edits included.
            if (m_TheCmdButton.Name == "BTN_TIMBRATURE_ANNULLA")
            {
                if (ContinueWithoutSavingCurrentModified())
                {
                    LoadOreBadgeDaAssegnare();
                    BTN_BACK_OPERAI.RaiseRoutedEvent(Windows.Controls.UserControls.OurCmdButton.CmdBtnClickEvent);
                }
                return;
            }

            {
                // The open edit is committed only when the grid shows no validation error. If
                // committing throws either exception, the click ends silently with the edit still
                // open. With a validation error, no commit is attempted and the save below still
                // runs.
                try
                {
                    if (XCEED_DATAGRID.IsBeingEdited && !XCEED_DATAGRID.HasValidationError)
                    {
                        XCEED_DATAGRID.CurrentContext.EndEdit();
                    }
                }
                catch (System.InvalidOperationException)
                {
                    // Do nothing
                    return;
                }
                catch (Xceed.Wpf.DataGrid.DataGridException)
                {
                    // Do nothing
                    return;
                }
                // A save keeps the page open. OK falls through to the back button only when
                // nothing is pending.
                if (this.HasNew || this.HasDeleted || this.HasModified)
                {
                    DoSave(null, null);
                    return;
                }
            }

            BTN_BACK_OPERAI.RaiseRoutedEvent(Windows.Controls.UserControls.OurCmdButton.CmdBtnClickEvent);
            return;
        }

        /// <summary>
        /// Escape raises the back button's click, the same route the cancel and OK commands use to
        /// leave the page.
        /// </summary>
        private void PAGE_TIMBRATURE_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                BTN_BACK_OPERAI.RaiseRoutedEvent(Windows.Controls.UserControls.OurCmdButton.CmdBtnClickEvent);
            }
        }

        /// <summary>
        /// Toggles the popup from the tracked state. Focus is directed to the TBOX_VEI_DESCR text
        /// box inside the popup on both opening and closing.
        /// </summary>
        private void BTN_FILTRI_TIMB_Click(object sender, RoutedEventArgs e)
        {
            m_bPopUpFiltriIsOpen = !m_bPopUpFiltriIsOpen;
            POPUP_FILTRI_TIMB.IsOpen = m_bPopUpFiltriIsOpen;
            FocusManager.SetFocusedElement(POPUP_FILTRI_TIMB, TBOX_VEI_DESCR);
        }
        private void POPUP_FILTRI_TIMB_Closed(object sender, EventArgs e)
        {
            m_bPopUpFiltriIsOpen = false;
        }

        /// <summary>
        /// The enum member is the sender's name minus "RAD_". Enum.Parse throws if that suffix is
        /// not a PeriodiDataInizio member, so every radio button wired to this handler must follow
        /// that naming.
        /// </summary>
        private void RAD_DATA_INIZIO_Checked(object sender, RoutedEventArgs e)
        {
            // Each preset, named after its RAD_ button, sets the Da/A dates. "Scegli" leaves them to the pickers.
            App.ThisApp.HandleData.FiltriTimbrature.SetPeriodoDataInizio(
                (PeriodiDataInizio)Enum.Parse(typeof(PeriodiDataInizio), ((FrameworkElement)sender).Name.Substring("RAD_".Length)));
        }

        /// <summary>
        /// Added items do not trigger recolouring, so a committed new row is not banded here.
        /// Removals, replacements, moves and resets recolour every row.
        /// </summary>
        private void XCEED_DATAGRID_ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                return;
            }
            SetAlternateRowBackground();
        }

        /// <summary>
        /// Every change first clears the mode and the stored sort name. A removal or reset sets
        /// UnDo, so the next recolouring clears all brushes. An add stores the first sort
        /// description and enables banding only for the two key field names; any other column
        /// leaves DoNothing. This handler does not recolour rows itself.
        /// </summary>
        private void XCEED_DATAGRID_SortDescriptionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            m_AlternateRowBackgroundActions = AlternateRowBackgroundActions.DoNothing;
            App.ThisApp.HandleData.FiltriTimbrature.SortDescriptionPropertyName = String.Empty;
            if(e.Action == NotifyCollectionChangedAction.Remove ||
               e.Action == NotifyCollectionChangedAction.Reset)
            {
                m_AlternateRowBackgroundActions = AlternateRowBackgroundActions.UnDo;
            }
            else if (e.Action == NotifyCollectionChangedAction.Add && XCEED_DATAGRID.Items.SortDescriptions.Count > 0)
            {
                SortDescription sortDscr = XCEED_DATAGRID.Items.SortDescriptions[0];
                if (sortDscr.PropertyName != null)
                {
                    App.ThisApp.HandleData.FiltriTimbrature.SortDescriptionPropertyName = sortDscr.PropertyName;
                    App.ThisApp.HandleData.FiltriTimbrature.SortDescriptionDirection = sortDscr.Direction;
                    if (sortDscr.PropertyName == Res.APPSTR_XCDG_DATAINIZIO_FIELDNAME)
                    {
                        m_AlternateRowBackgroundActions = AlternateRowBackgroundActions.DoInizio;
                    }
                    else if (sortDscr.PropertyName == Res.APPSTR_XCDG_OPERATORE_FIELDNAME)
                    {
                        m_AlternateRowBackgroundActions = AlternateRowBackgroundActions.DoOperatore;
                    }
                }
            }

            // The template part is looked up once. If it is not found, the scroll is skipped and
            // the lookup is tried again on the next change.
            if (m_ScrollViewer == null)
            {
                m_ScrollViewer = this.XCEED_DATAGRID.Template.FindName("PART_ScrollViewer", this.XCEED_DATAGRID) as ScrollViewer;
            }
            if (m_ScrollViewer != null)
            {
                m_ScrollViewer.ScrollToTop();
            }
        }

        /// <summary>
        /// Deletion is only a flag. Confirming marks each selected non-null item IsDeleted and sets
        /// HasDeleted, then cancels the grid's own delete so the rows stay in the grid. Declining
        /// also cancels. The selection is cleared in both cases.
        /// </summary>
        private void XCEED_DATAGRID_DeletingSelectedItems(object sender, CancelRoutedEventArgs e)
        {
            e.Cancel = MessageBoxResult.No == App.ThisAppMainWnd.OurMessageBox("Confermi la cancellazione delle timbrature selezionate?", MessageBoxButton.YesNo);
            if (!e.Cancel)
            {
                foreach (OraBadge currItem in XCEED_DATAGRID.SelectedItems)
                {
                    if (currItem != null)
                    {
                        currItem.IsDeleted = true;
                        HasDeleted = true;
                    }
                }
                e.Cancel = true;
            }
            XCEED_DATAGRID.SelectedItems.Clear();
        }

        /// <summary>
        /// Nothing is archived when there is no selection or the grid shows a validation error;
        /// only the error gets a message. Rows passed to the archive are turned into presence or
        /// company-hours entries, marked modified and set to Chiusa, and DoSave is called even when
        /// both lists are empty.
        /// </summary>
        private void XCEED_DG_CELL_CONTEXT_MENU_ARCHIVIA_SEL_CMD_Click(object sender, RoutedEventArgs e)
        {
            if (XCEED_DATAGRID.SelectedItems.Count == 0 ||
                this.XCEED_DATAGRID.HasValidationError)
            {
                if (this.XCEED_DATAGRID.HasValidationError)
                {
                    App.ThisAppMainWnd.OurMessageBox(Res.USRMSGTXT_ALERT_CORREGGERE_TIMBR, MessageBoxButton.OK);
                }
                return;
            }

            List<OraAzienda> ListOraAzienda = new List<OraAzienda>();
            List<OraPresenza> ListOraPresenza = new List<OraPresenza>();
                
            foreach (OraBadge currItem in XCEED_DATAGRID.SelectedItems)
            {
                // Rows in lavorazioni mode, and pairs that are not complete and coherent, are left
                // untouched.
                if (!currItem.IsOreLavorazioni && currItem.HasTimbratureCompilateECoerenti)
                {
                    // A pair of a worker who is not in the list (deleted) is passed over too.
                    Operaio2 operaio = App.ThisApp.HandleData.OperaiList.GetOperaio(currItem.OpeCod);
                    if (operaio == null)
                    {
                        continue;
                    }
                    Int32 iOpeKey = operaio.OpeKey;
                    if (currItem.IsOrePresenza)
                    {
                        // The entry and exit hour and minute come from Inizio and Fine. A missing
                        // Fine gives null exit fields.
                        OraPresenza oraPre = new OraPresenza()
                        {
                            DataTimbrature = currItem.Inizio,
                            OraEntrata = currItem.Inizio != null ? (Byte)currItem.Inizio.Value.Hour : (Byte?)null,
                            MinEntrata = currItem.Inizio != null ? (Byte)currItem.Inizio.Value.Minute : (Byte?)null,
                            OraUscita = currItem.Fine != null ? (Byte)currItem.Fine.Value.Hour : (Byte?)null,
                            MinUscita = currItem.Fine != null ? (Byte)currItem.Fine.Value.Minute : (Byte?)null,
                            OpeKey = iOpeKey
                        };
                        oraPre.IsNew = true;
                        ListOraPresenza.Add(oraPre);
                    }
                    else if (currItem.IsOreAzienda)
                    {
                        // Uses the components of Durata: 7 h 45 min gives Ore 7 and Minuti 45.
                        // TimeSpan.Hours is only the hour part, from 0 to 23.
                        TimeSpan tsDurata = currItem.Durata;
                        OraAzienda oraAzienda = new OraAzienda()
                        {
                            DataTimbrature = currItem.Inizio,
                            Ore = (byte)tsDurata.Hours,
                            Minuti = (byte)tsDurata.Minutes,
                            OpeKey = iOpeKey
                        };
                        oraAzienda.IsNew = true;
                        ListOraAzienda.Add(oraAzienda);
                    }
                    currItem.IsModified = true;
                    currItem.Stato = StatoTimbratura.Chiusa;
                 }
            }
            DoSave(ListOraPresenza, ListOraAzienda);

            XCEED_DATAGRID.SelectedItems.Clear();
        }

        /// <summary>
        /// Simulates the Delete key on the grid, the same path as a real Delete keypress, including
        /// its confirmation.
        /// </summary>
        private void XCEED_DG_CELL_CONTEXT_MENU_DEL_CMD_Click(object sender, RoutedEventArgs e)
        {
            XCEED_DATAGRID.RaiseKeyboardRoutedEvent(Key.Delete);
        }

        private void CellContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            DataCell cell = sender as DataCell;
            DataRow row = cell.ParentRow as DataRow;
        }

        /// <summary>
        /// Selects every row and then deletes them, so one confirmation flags all rows as deleted.
        /// </summary>
        private void XCEED_DG_CELL_CONTEXT_MENU_DELALL_CMD_Click(object sender, RoutedEventArgs e)
        {
            ApplicationCommands.SelectAll.Execute(null, XCEED_DATAGRID);
            XCEED_DATAGRID.RaiseKeyboardRoutedEvent(Key.Delete);
        }

        private void XCEED_DG_CELL_CONTEXT_MENU_UNSELECTALL_CMD_Click(object sender, RoutedEventArgs e)
        {
            XCEED_DATAGRID.SelectedItems.Clear();
        }

        /// <summary>
        /// Walks ItemsSource rather than the grid's Items and selects every row flagged IsDeleted.
        /// A following undo command can then restore them all at once.
        /// </summary>
        private void XCEED_DG_CELL_CONTEXT_MENU_SELDELETED_CMD_Click(object sender, RoutedEventArgs e)
        {
            XCEED_DATAGRID.SelectedItems.Clear();
            foreach (OraBadge currItem in (this.XCEED_DATAGRID.ItemsSource))
            {
                if (currItem != null && currItem.IsDeleted)
                {
                    XCEED_DATAGRID.SelectedItems.Add(currItem);
                }
            }
        }

        /// <summary>
        /// Clears the deleted flag only on the selected rows, then recomputes HasDeleted over all
        /// the grid's items.
        /// </summary>
        private void XCEED_DG_CELL_CONTEXT_MENU_UNDODELETED_CMD_Click(object sender, RoutedEventArgs e)
        {
            foreach (OraBadge currItem in XCEED_DATAGRID.SelectedItems)
            {
                if (currItem != null)
                {
                    currItem.IsDeleted = false;
                }
            }
            // Other rows may still be flagged deleted.
            HasDeleted = XCEED_DATAGRID.Items.OfType<OraBadge>().Any(o => o.IsDeleted);
            XCEED_DATAGRID.SelectedItems.Clear();
        }


        /// <summary>
        /// A new row starts as a copy of the selected row through CopyToNew. With no selection, the
        /// insertion is cancelled. Handled tells the view to use the item supplied here.
        /// </summary>
        private void DataGridCollectionViewSource_CreatingNewItem(object sender, DataGridCreatingNewItemEventArgs e)
        {
            if (this.XCEED_DATAGRID.SelectedItem == null)
            {
                e.Cancel = true;
                return;
            }

            OraBadge newOraBadge = new OraBadge();
            OraBadge selectedOraBadge = this.XCEED_DATAGRID.SelectedItem as OraBadge;
            
            selectedOraBadge.CopyToNew(newOraBadge);

            e.NewItem = newOraBadge;
            e.Handled = true;
        }

        /// <summary>
        /// Appends the committed row to the end of the OreBadge source and reports its index and
        /// the new count back to the view. If the source is not an OreBadge, the commit is
        /// cancelled and HasNew stays unchanged.
        /// </summary>
        private void DataGridCollectionViewSource_CommittingNewItem(object sender, DataGridCommittingNewItemEventArgs e)
        {
            OreBadge oraBadgeList;
            oraBadgeList = e.CollectionView.SourceCollection as OreBadge;
            if (oraBadgeList != null)
            {
                oraBadgeList.Add(e.Item as OraBadge);
                e.Index = oraBadgeList.Count - 1;
                e.NewCount = oraBadgeList.Count;
                e.Handled = true;
                HasNew = true;
            }
            else
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Marked handled with nothing to undo, because the item is only added to the source when
        /// it is committed.
        /// </summary>
        private void DataGridCollectionViewSource_CancelingNewItem(object sender, DataGridItemHandledEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Marks both the item and the page dirty. The direct cast throws on an item that is not an
        /// OraBadge.
        /// </summary>
        private void DataGridCollectionViewSource_EditCommitted(object sender, DataGridItemEventArgs e)
        {
            OraBadge currItem = (OraBadge)e.Item;
            if (currItem != null)
            {
                currItem.IsModified = true;
                HasModified = true;
            }
        }
        private void XCEED_DG_ROW_ToolTipClosing(object sender, ToolTipEventArgs e)
        {
            // Serve per chiudere eventuali tooltip visualizzati su un .ErrorDetailsTemplate personalizzato per il datagrid
            XCEED_DATAGRID.DisableAllRowsToolTip(this);
        }

        /// <summary>
        /// Walks up from the new focus target through the visual tree, falling back to the logical
        /// parent where the visual chain ends. Reaching the sender means focus stays inside the
        /// editor, so nothing is done. Otherwise the sender must be an Xceed DatePicker: an invalid
        /// date turns it red, sets the tooltip, and marks the event handled so focus stays in the
        /// editor.
        /// </summary>
        private void PART_CellEditorBoundControl_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            DependencyObject parent = e.NewFocus as DependencyObject;

            while (parent != null && parent != sender)
            {
                DependencyObject oldParent = parent;
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                if (parent == null)
                {
                    parent = System.Windows.LogicalTreeHelper.GetParent(oldParent);
                }
            }

            if (parent == null)
            {
                Xceed.Wpf.Controls.DatePicker datePickerEditor = sender as Xceed.Wpf.Controls.DatePicker;
                datePickerEditor.ToolTip = null;
                if (datePickerEditor.HasValidationError)
                {
                    datePickerEditor.Background = Brushes.Red;
                    datePickerEditor.ToolTip = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_INVALID_DATE;
                    e.Handled = true;
                }
                else
                {
                    datePickerEditor.Background = null;
                }
            }
        }

        /// <summary>
        /// Keeps the last loaded insertion row so the filter combo handler can cancel an edit in
        /// progress there.
        /// </summary>
        private void InsertionRow_Loaded(object sender, RoutedEventArgs e)
        {
            m_InsertionRow = sender as Xceed.Wpf.DataGrid.InsertionRow;
        }
    }
}
