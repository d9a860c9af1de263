/*
 * Lists work orders (Commessa objects) on a touch page, lets the user filter and sort them, and
 * opens the detail, photo, spare-parts, 3D and department-move flows for the chosen row.
 * ApplicaFiltri fills one shared Commesse collection through HandleData, colours each row by its
 * state and updates the row counters that feed DescrizioneCount. OrderCommesse turns the static
 * sort choice into SortDescriptions on LB_COMMESSE and highlights the matching header button. Row
 * buttons reach OnCmdBtnClick as routed events, while row clicks, Enter and the department combo
 * box lock the work order, act on it and unlock it again. m_sbResMsg is one message buffer shared
 * by loading, photo saving and department moves.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.ComponentModel;


using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Touch.Resources.Properties;

using DRAROTEC.Touch.Data;
using DRAROTEC.Windows;
using WandCommonView;
using DRAROTEC.Touch.Windows;

using DRAROTEC.Common.Sys;

namespace DRAROTEC.Touch.TouchFlowManager {
	/// <summary>
	/// Logica di interazione per PageLavorazioni.xaml
	/// </summary>
	public partial class PageLavorazioni : Page, INotifyPropertyChanged {
		/// <summary>
		/// Static, so the chosen sort survives when the page is created again, and each new page
		/// sorts the same way.
		/// </summary>
		private static SortCommesseTypes m_SortCommessa;
		/// <summary>
		/// Created once by ApplicaFiltri and reused by later loads; LB_COMMESSE and the photo
		/// manager window both work on this same instance.
		/// </summary>
		private Commesse m_COMMESSE = null;

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string strPropName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(strPropName));
			}
		}

		private int m_iRowCount = 0;
		/// <summary>
		/// The setter raises a notification only for DescrizioneCount, because RowCount is shown
		/// only through that text.
		/// </summary>
		public int RowCount {
			get { return m_iRowCount; }
			set {
				if (m_iRowCount != value) {
					m_iRowCount = value;
					OnPropertyChanged("DescrizioneCount");
				}
			}
		}

		private int m_iRowLoaded = 0;
		/// <summary>
		/// Set after each load to the number of rows actually read; it notifies both itself and
		/// DescrizioneCount.
		/// </summary>
		public int RowLoaded {
			get { return m_iRowLoaded; }
			set {
				if (m_iRowLoaded != value) {
					m_iRowLoaded = value;
					OnPropertyChanged("RowLoaded");
					OnPropertyChanged("DescrizioneCount");
				}
			}
		}

		/// <summary>
		/// Builds the counter text from both counts. With 1 loaded and 0 expected it gives
		/// "(Elencata 1 lavorazione)"; with 50 loaded of 120 it gives "(Elencate 50 lavorazioni
		/// delle 120 previste. Cambiare i filtri applicati per restringere la ricerca.)".
		/// </summary>
		public string DescrizioneCount {
			get {
				StringBuilder sbRet = new StringBuilder();
				if (RowLoaded > 0) {
					sbRet.Append("(Elencat").Append(RowLoaded == 1 ? "a " : "e ").Append(RowLoaded.ToString()).Append(" lavorazion").Append(RowLoaded == 1 ? "e" : "i");
				}
				// The "delle N previste" part appears only when the load was cut short, so equal
				// counts give just the parenthesised total; with 0 loaded and 5 expected the text
				// has this part but no parentheses.
				if (RowLoaded != RowCount && RowCount > 0) {
					sbRet.Append(" delle ").Append(RowCount.ToString()).Append(" previste. Cambiare i filtri applicati per restringere la ricerca.");
				}
				if (RowLoaded > 0) {
					sbRet.Append(")");
				}
				return sbRet.ToString();
			}
		}

		/// <summary>
		/// One direction per sortable column; OrderCommesse writes the one that matches
		/// m_SortCommessa and reads it when it builds the SortDescription.
		/// </summary>
		private System.ComponentModel.ListSortDirection m_sortdirCuboM;
		private System.ComponentModel.ListSortDirection m_sortdirTarga;
		private System.ComponentModel.ListSortDirection m_sortdirDataPrevistaCons;
		private System.ComponentModel.ListSortDirection m_sortdirDescrVeic;
		private System.ComponentModel.ListSortDirection m_sortdirReparto;
		private System.ComponentModel.ListSortDirection m_sortdirStatoLav;

		/// <summary>
		/// Shared by ApplicaFiltri, the photo save and the department move, so each user clears it
		/// before writing and after showing it.
		/// </summary>
		private StringBuilder m_sbResMsg = new StringBuilder();

		/// <summary>
		/// Kept in a field so the delegate handed to the filter popup stays referenced for the life
		/// of the page.
		/// </summary>
		private PopUpFiltriPratiche.ApplicaFiltriCallback ApplicaFiltriCallback;

		/// <summary>
		/// Order matters here: the filter popup is built first, the default load then fills
		/// m_COMMESSE, sorting and the DataContext are set up on the loaded list, and only then is
		/// the routed click handler attached.
		/// </summary>
		public PageLavorazioni() {
			InitializeComponent();

			// Binding declaration
			this.DataContext = this;

			// The filter popup receives ApplicaFiltri as its callback, so applying filters there
			// reloads this page's list.
			ApplicaFiltriCallback = new PopUpFiltriPratiche.ApplicaFiltriCallback(ApplicaFiltri);
			PopUpFiltriPratiche USRCTRL_FILTRI_PRATICHE = new PopUpFiltriPratiche(App.ThisApp.HandleData, ApplicaFiltriCallback);
			// STKPNL_DLG_TOP can be missing from the loaded XAML; in that case the popup is
			// created but never shown.
			if (STKPNL_DLG_TOP != null) {
				STKPNL_DLG_TOP.Children.Add(USRCTRL_FILTRI_PRATICHE);
				USRCTRL_FILTRI_PRATICHE.Name = "USRCTRL_FILTRI_PRATICHE";
			}

			// Applico il filtro di default
			if (!ApplicaFiltri(true) && m_sbResMsg.Length > 0) {
				// Shown only when the default load reported failure and left a message; a failed
				// load with an empty buffer stays silent.
				App.ThisAppMainWnd.OurMessageBox(m_sbResMsg.ToString(), MessageBoxButton.OK);
			}

			
			// These starting directions are overwritten by OrderCommesse for whichever column
			// m_SortCommessa selects.
			m_sortdirCuboM = System.ComponentModel.ListSortDirection.Ascending;
			m_sortdirTarga = System.ComponentModel.ListSortDirection.Descending;
			m_sortdirDataPrevistaCons = System.ComponentModel.ListSortDirection.Ascending;
			m_sortdirDescrVeic = System.ComponentModel.ListSortDirection.Descending;
			m_sortdirReparto = System.ComponentModel.ListSortDirection.Descending;
			m_sortdirStatoLav = System.ComponentModel.ListSortDirection.Descending;
			OrderCommesse();

			// The list binds to the collection that ApplicaFiltri filled, so later reloads show up
			// in place without rebinding.
			LB_COMMESSE.DataContext = m_COMMESSE;
			LB_COMMESSE.Focus();

			App.ThisAppMainWnd.Cursor = Cursors.Arrow;
			
			// Register a handler on the button click event.
			this.AddHandler(OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
		}

		/// <summary>
		/// Loads rows into m_COMMESSE with the active filters (or with none when bApplicaFiltri is
		/// false), sets each row's state colour, updates the counters and returns the Load result;
		/// colouring and counters run even when the load fails.
		/// </summary>
		private bool ApplicaFiltri(bool bApplicaFiltri) {
			// The default order columns are read only when the collection is first built, so later
			// calls keep the first order.
			if (m_COMMESSE == null) {
				string strDefOrderCols = string.Empty;
				App.ThisApp.HandleData.LoadDefaultOrderCommesse(out strDefOrderCols);
				m_COMMESSE = new Commesse(strDefOrderCols);
			}
			LoadTypes eLoadType = LoadTypes.ByCategory;
			// TFM5Stelle mode loads by personal data; every other mode loads by category.
			if (App.ThisApp.IsModalitaOperativaTFM5Stelle) {
				eLoadType = LoadTypes.PersonalData;
			}
			int iRowsLoaded, iRowsCount = 0;
			// MaxRowLoadedResultSet caps the rows read; iRowsCount gets the total that matched,
			// which is how DescrizioneCount finds out the list was cut short.
			bool bRet = App.ThisApp.HandleData.Load(eLoadType, 0, 0, m_COMMESSE, false, bApplicaFiltri, App.ThisApp.MaxRowLoadedResultSet, out iRowsLoaded, out iRowsCount, m_sbResMsg, true);
			foreach (Commessa COMMESSA in m_COMMESSE) {
				// The colour strings use the scRGB form with alpha first. An existing Scarico
				// clocking for the job's document year and number wins, then a non-empty
				// department sequence, otherwise the grey value.
				if (App.ThisApp.HandleData.ExistsTimbratura(CausaleTimbratura.Scarico, false, true, true, false, App.ThisApp.IsModalitaOperativaEsterna, 0, COMMESSA.SchedaLavori.DocAnno, COMMESSA.SchedaLavori.DocNumero, m_sbResMsg)) {
					COMMESSA.CommessaLavStatusColorString = "sc#1, 1, 0, 0";
				} else if (COMMESSA.RepartiInSequenza != null && COMMESSA.RepartiInSequenza.Count > 0) {
					COMMESSA.CommessaLavStatusColorString = "sc#1, 0.00946, 0.5062, 0";
				} else {
					COMMESSA.CommessaLavStatusColorString = "sc#1, 0.35, 0.35, 0.35";
				}
			}
			// RowLoaded is set before RowCount, so DescrizioneCount is notified once more after
			// both hold the new values.
			RowLoaded = iRowsLoaded;
			RowCount = iRowsCount;
			// The colours are set after the load, so the list sorts again for the state column.
			LB_COMMESSE.Items.Refresh();

			// Only the Load outcome is returned; failures from ExistsTimbratura just add text to
			// m_sbResMsg.
			return(bRet);
		}
		/// <summary>
		/// Opens the detail window for the selected row. The row is locked before the reload and
		/// unlocked at the end on every path after the lock, so no branch below may return early.
		/// </summary>
		private void ElabListBoxItemSelection() {
			StringBuilder sbResMsg = new StringBuilder();
			Commessa COMMESSA_SEL = LB_COMMESSE.GetCommessaSel(ListBoxItemClickSources.Keyboard, null, sbResMsg);
			if (COMMESSA_SEL == null) {
				if (sbResMsg.Length > 0) {
					App.ThisAppMainWnd.OurMessageBox(sbResMsg.ToString(), MessageBoxButton.OK);
				}
				return;
			}
			App.ThisApp.CommessaSel = COMMESSA_SEL;

			// The lock result is not checked here; the reload that follows decides what happens
			// next.
			App.ThisAppMainWnd.LockCommessaSel(COMMESSA_SEL, true, true, true);
			// Three outcomes: true opens the detail window, false means the order no longer exists
			// and marks it deleted, null does neither and only releases the lock.
			bool? bReloadOk = App.ThisApp.HandleData.ReLoadCommessa(COMMESSA_SEL, sbResMsg);
			if (sbResMsg.Length > 0) {
				App.ThisAppMainWnd.OurMessageBox(sbResMsg.ToString(), MessageBoxButton.OK);
				sbResMsg.Clear();
			}
			// A row marked IsDeleted is not removed here; the flag is left for whatever displays
			// or skips deleted rows.
			if (bReloadOk == false) {
				COMMESSA_SEL.IsDeleted = true;
			}
			if (bReloadOk == true) {
				LavorazioneWnd USRCTRL_LAVORAZIONE = new LavorazioneWnd(false);
				if (!USRCTRL_LAVORAZIONE.HasErrorsOnInit) {
					USRCTRL_LAVORAZIONE.Owner = App.ThisAppMainWnd;
					App.ThisAppMainWnd.Blur();
					USRCTRL_LAVORAZIONE.ShowDialog();
					App.ThisAppMainWnd.UnBlur(false);
				}
				if (USRCTRL_LAVORAZIONE.HasMessages) {
					App.ThisAppMainWnd.OurMessageBox(USRCTRL_LAVORAZIONE.Messages, MessageBoxButton.OK);
				}
				// Only a confirmed dialog leads to follow-up work. A changed customer takes
				// precedence and reloads the whole list, otherwise a job now in the finished state
				// is closed without asking again.
				if (USRCTRL_LAVORAZIONE.DialogResult == true) {
					if (COMMESSA_SEL.Cliente.IsModified) {
						COMMESSA_SEL.Cliente.IsModified = false;
						// Raising the refresh button's click event reuses that button's own
						// handling instead of calling the reload directly.
						BTN_REFRESH.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
					} else if (COMMESSA_SEL.StatoPratica == DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_LAV_TERMINATE) {
						COMMESSA_SEL.TerminaLavorazioni(LB_COMMESSE, App.ThisApp.HandleData, false, new StringBuilder());
					}
				}
			}
			if (sbResMsg.Length > 0) {
				App.ThisAppMainWnd.OurMessageBox(sbResMsg.ToString(), MessageBoxButton.OK);
			}
			// Releases the lock taken above, whatever the reload or the dialog returned.
			BLL.Instance.Unlock(COMMESSA_SEL);
		}

		/// <summary>
		/// Shows the photo gallery and returns its DialogResult: true, false, or null when the
		/// window was never shown. The loop opens a fresh window for as long as the previous one
		/// ends with LiveAgain set.
		/// </summary>
		private bool? ShowFotografie(Commessa COMMESSA_SEL) {
			bool? bResult = true;

			bool bUsrCtrlLiveAgain = false;
			do {
				// A closed WPF window cannot be shown again, so each pass builds a new one.
				FotoGalleryWnd USRCTRL_FOTOGALLERY_WND = new FotoGalleryWnd(App.ThisApp.HandleData, COMMESSA_SEL, App.ThisApp.ScalingFactor, string.Empty, false);
				try {
					if (!USRCTRL_FOTOGALLERY_WND.HasErrorsOnInit) {
						USRCTRL_FOTOGALLERY_WND.Owner = App.ThisAppMainWnd;
						App.ThisAppMainWnd.Blur();
						USRCTRL_FOTOGALLERY_WND.ShowDialog();
					}
				} catch (System.Reflection.TargetInvocationException ex) {
					ExceptionsLogManager.WriteLog(ex, System.Reflection.Assembly.GetExecutingAssembly().FullName);
					USRCTRL_FOTOGALLERY_WND.ResultMessage.Append(ex.Message);
				} catch (ArgumentOutOfRangeException ex) {
					ExceptionsLogManager.WriteLog(ex, System.Reflection.Assembly.GetExecutingAssembly().FullName);
					// Forces the gallery to reopen after a failed photo import.
					USRCTRL_FOTOGALLERY_WND.LiveAgain = true;
					USRCTRL_FOTOGALLERY_WND.ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_NO_IMPORT_FOTO);
				} catch (OutOfMemoryException ex) {
					ExceptionsLogManager.WriteLog(ex, System.Reflection.Assembly.GetExecutingAssembly().FullName);
					USRCTRL_FOTOGALLERY_WND.ResultMessage.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_OUTOFMEMORY_EXCEPTION);
				} catch (Exception ex) {
					ExceptionsLogManager.WriteLog(ex, System.Reflection.Assembly.GetExecutingAssembly().FullName);
					USRCTRL_FOTOGALLERY_WND.ResultMessage.Append(ex.Message);
				} finally {
					// Runs on every pass: a window without a DialogResult is closed, the blur and
					// any override cursor are removed, and the LiveAgain decision is read before
					// the messages are shown.
					if (!USRCTRL_FOTOGALLERY_WND.DialogResult.HasValue) {
						USRCTRL_FOTOGALLERY_WND.Close();
					}
					App.ThisAppMainWnd.UnBlur(false);
					System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
					bUsrCtrlLiveAgain = USRCTRL_FOTOGALLERY_WND.LiveAgain;
					if (USRCTRL_FOTOGALLERY_WND.HasMessages) {
						App.ThisAppMainWnd.OurMessageBox(USRCTRL_FOTOGALLERY_WND.Messages, MessageBoxButton.OK);
					}
				}
				// Only the last window's result is returned; the results of earlier passes are
				// dropped.
				bResult = USRCTRL_FOTOGALLERY_WND.DialogResult;
			} while (bUsrCtrlLiveAgain);
			return(bResult);
		}

		/// <summary>
		/// Opens the spare-parts order window and then reads the order state back from the database
		/// into the work order.
		/// </summary>
		private void ElabOrdineRicambi(Commessa COMMESSA_SEL) {
			StringBuilder sbConvNumMsg = new StringBuilder();
			OrdineRicambiWindow USRCTRL_ORD_RICAMBI = new OrdineRicambiWindow(App.ThisApp.HandleData, COMMESSA_SEL, App.ThisApp.ScalingFactor, true);
			USRCTRL_ORD_RICAMBI.Owner = App.ThisAppMainWnd;
			App.ThisAppMainWnd.Blur();
			// The dialog opens only when PreLoadData succeeds, but the result messages are shown
			// in both cases.
			if (USRCTRL_ORD_RICAMBI.PreLoadData()) {
				USRCTRL_ORD_RICAMBI.ShowDialog();
			}
			App.ThisAppMainWnd.UnBlur(false);
			if (USRCTRL_ORD_RICAMBI.ResultMessage.Length > 0) {
				App.ThisAppMainWnd.OurMessageBox(USRCTRL_ORD_RICAMBI.ResultMessage.ToString(), MessageBoxButton.OK);
			}
			int iStatoOrdRic = -1;
			// The state is refreshed only for a job with a practice code, and only when the
			// database read succeeds; iStatoOrdRic holds an int that is cast to the enum.
			if (!COMMESSA_SEL.PraCod.IsEmpty() && App.ThisApp.HandleDb.SetStatoOrdineRicambi(COMMESSA_SEL.PraCod, out iStatoOrdRic, sbConvNumMsg)) {
				COMMESSA_SEL.StatoOrdineRicambi = (StatiRicevimentoOrdineRicambi)iStatoOrdRic;

			}
		}

		/// <summary>
		/// Rebuilds the list's sort from scratch: all sort descriptions and button highlights are
		/// cleared, then one column is added and its button is highlighted.
		/// </summary>
		private void OrderCommesse() {
			LB_COMMESSE.Items.SortDescriptions.Clear();

			BTN_ORDER_BY_CUBOM.Effect = null;
			BTN_ORDER_BY_DATA_PREVISTA_CONS.Effect = null;
			BTN_ORDER_BY_VEIDESCR.Effect = null;
			BTN_ORDER_BY_TARGA.Effect = null;
			BTN_ORDER_BY_REPARTO.Effect = null;
			BTN_ORDER_BY_STATO_LAV.Effect = null;

			// Memorizzo le variabili delle direzioni di ordine
			if (m_SortCommessa == SortCommesseTypes.CuboMagneticoAsc) {
				// Only the direction field matching the current sort type is updated; the other
				// columns keep their last value.
				m_sortdirCuboM = System.ComponentModel.ListSortDirection.Ascending;
			} else if (m_SortCommessa == SortCommesseTypes.CuboMagneticoDesc) {
				m_sortdirCuboM = System.ComponentModel.ListSortDirection.Descending;
			} else if (m_SortCommessa == SortCommesseTypes.DataPrevistaConsegnaAsc) {
				m_sortdirDataPrevistaCons = System.ComponentModel.ListSortDirection.Ascending;
			} else if (m_SortCommessa == SortCommesseTypes.DataPrevistaConsegnaDesc) {
				m_sortdirDataPrevistaCons = System.ComponentModel.ListSortDirection.Descending;
			} else if (m_SortCommessa == SortCommesseTypes.DescrizioneVeicoloAsc) {
				m_sortdirDescrVeic = System.ComponentModel.ListSortDirection.Ascending;
			} else if (m_SortCommessa == SortCommesseTypes.DescrizioneVeicoloDesc) {
				m_sortdirDescrVeic = System.ComponentModel.ListSortDirection.Descending;
			} else if (m_SortCommessa == SortCommesseTypes.TargaAsc) {
				m_sortdirTarga = System.ComponentModel.ListSortDirection.Ascending;
			} else if (m_SortCommessa == SortCommesseTypes.TargaDesc) {
				m_sortdirTarga = System.ComponentModel.ListSortDirection.Descending;
			} else if (m_SortCommessa == SortCommesseTypes.RepartoAsc) {
				m_sortdirReparto = System.ComponentModel.ListSortDirection.Ascending;
			} else if (m_SortCommessa == SortCommesseTypes.RepartoDesc) {
				m_sortdirReparto = System.ComponentModel.ListSortDirection.Descending;
			} else if (m_SortCommessa == SortCommesseTypes.StatoLavAsc) {
				m_sortdirStatoLav = System.ComponentModel.ListSortDirection.Ascending;
			} else if (m_SortCommessa == SortCommesseTypes.StatoLavDesc) {
				m_sortdirStatoLav = System.ComponentModel.ListSortDirection.Descending;
			}
			// When the entry-date filter is on, DataEntrata descending is added first and becomes
			// the primary key, so the chosen column only orders rows that share the same entry
			// date.
			if (App.ThisApp.HandleData.FiltriLavorazioni.IsEnabledDataEntrataFilter) {
				LB_COMMESSE.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("DataEntrata", System.ComponentModel.ListSortDirection.Descending));
            }
			if (m_SortCommessa == SortCommesseTypes.CuboMagneticoAsc || m_SortCommessa == SortCommesseTypes.CuboMagneticoDesc) {
				LB_COMMESSE.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("CuboMagnetico", m_sortdirCuboM));
				BTN_ORDER_BY_CUBOM.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
			} else if (m_SortCommessa == SortCommesseTypes.DataPrevistaConsegnaAsc || m_SortCommessa == SortCommesseTypes.DataPrevistaConsegnaDesc) {
				LB_COMMESSE.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("DataPrevistaConsegna", m_sortdirDataPrevistaCons));
				BTN_ORDER_BY_DATA_PREVISTA_CONS.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
			} else if (m_SortCommessa == SortCommesseTypes.DescrizioneVeicoloAsc || m_SortCommessa == SortCommesseTypes.DescrizioneVeicoloDesc) {
				LB_COMMESSE.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Veicolo.Descrizione", m_sortdirDescrVeic));
				BTN_ORDER_BY_VEIDESCR.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
			} else if (m_SortCommessa == SortCommesseTypes.TargaAsc || m_SortCommessa == SortCommesseTypes.TargaDesc) {
				LB_COMMESSE.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Veicolo.Targa", m_sortdirTarga));
				BTN_ORDER_BY_TARGA.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
			} else if (m_SortCommessa == SortCommesseTypes.RepartoAsc || m_SortCommessa == SortCommesseTypes.RepartoDesc) {
				LB_COMMESSE.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Reparto.Descrizione", m_sortdirReparto));
				BTN_ORDER_BY_REPARTO.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
			} else if (m_SortCommessa == SortCommesseTypes.StatoLavAsc || m_SortCommessa == SortCommesseTypes.StatoLavDesc) {
				// This sorts the colour text as a string. Ascending, "sc#1, 0.00946…" comes before
				// "sc#1, 0.35…", and both come before "sc#1, 1…", because '0' sorts before '1' and
				// '0.0' sorts before '0.3'.
				LB_COMMESSE.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("CommessaLavStatusColorString", m_sortdirStatoLav));
				BTN_ORDER_BY_STATO_LAV.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
			}
		}

		/// <summary>
		/// Registered on the page for every OurCmdButton click in the visual tree; it acts only on
		/// the five row-button tags and leaves every other click unhandled so it keeps routing.
		/// </summary>
		private async void OnCmdBtnClick(object sender, RoutedEventArgs e) {
			if (!(e.OriginalSource is OurCmdButton)) {
				return;
			}
			OurCmdButton CLICKED_BTN = e.OriginalSource as OurCmdButton;
			if (CLICKED_BTN.Tag == null || !(CLICKED_BTN.Tag.Equals("BTN_TERMINA") || CLICKED_BTN.Tag.Equals("BTN_SCHEDA_LAVORI") || CLICKED_BTN.Tag.Equals("BTN_OLTRE3D") || CLICKED_BTN.Tag.Equals("BTN_ORDINE_RICAMBI") || CLICKED_BTN.Tag.Equals("BTN_FOTOGRAFIE"))) {
				return;
			}
			StringBuilder sbResMsg = new StringBuilder();
			// Marked handled only after the tag check, so buttons this page ignores can still be
			// handled further up.
			e.Handled = true;
			Commessa COMMESSA_SEL = LB_COMMESSE.GetCommessaSel(ListBoxItemClickSources.OurButton, e, sbResMsg);
			if (COMMESSA_SEL == null) {
				if (sbResMsg.Length > 0) {
					App.ThisAppMainWnd.OurMessageBox(sbResMsg.ToString(), MessageBoxButton.OK);
				}
				return;
			}
			App.ThisApp.CommessaSel = COMMESSA_SEL;

			// Each of the first four tags returns at the end of its branch; only BTN_TERMINA
			// reaches the confirmation step.
			if (CLICKED_BTN.Tag.Equals("BTN_SCHEDA_LAVORI")) {
				App.ThisAppMainWnd.ElabSchedaLavori(COMMESSA_SEL);
				return;
			} else if (CLICKED_BTN.Tag.Equals("BTN_FOTOGRAFIE")) {
				// true saves the photos and false discards them. null means the window was not
				// shown or closed without a result: only the pratica lock is released.
				bool? bResult = ShowFotografie(COMMESSA_SEL);
				// The await lets the UI keep running during the save; since the method is async
				// void, its exceptions are not passed back to the event source.
				if (bResult == true) {
					// m_sbResMsg is shared with ApplicaFiltri, so it is emptied before the photo save.
					m_sbResMsg.Clear();
					await BLL.Instance.DoSaveFotoAsync(COMMESSA_SEL, m_sbResMsg, true);
					if (m_sbResMsg.Length > 0) {
						App.ThisAppMainWnd.OurMessageBox(m_sbResMsg.ToString(), MessageBoxButton.OK);
						m_sbResMsg.Clear();
					}
				} else if (bResult == false) {
					// Discarding happens only when BLL has no pending tasks; otherwise the photos
					// and the practice lock are left as they are.
					if (!BLL.Instance.Tasks.Any()) {
						BLL.Instance.CleanUpFoto(COMMESSA_SEL.Fotografie);
						if (COMMESSA_SEL.IsLockedPratica == true) {
							BLL.Instance.UnlockPratica(COMMESSA_SEL);
						}
					}
				} else if (COMMESSA_SEL.IsLockedPratica == true) {
					BLL.Instance.UnlockPratica(COMMESSA_SEL);
				}
				return;
			} else if (CLICKED_BTN.Tag.Equals("BTN_OLTRE3D")) {
				// TFManager mode never opens the 3D viewer; in the other modes a message is shown
				// only when opening fails.
				if (App.ThisApp.IsModalitaOperativaTFManager) {
					App.ThisAppMainWnd.OurMessageBox(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_INFO_CANNOT_RUN_OLTRE, MessageBoxButton.OK);
				} else if (!App.ThisApp.OpenInOltre3D(COMMESSA_SEL.PraCod, sbResMsg)) {
					App.ThisAppMainWnd.OurMessageBox(sbResMsg.ToString(), MessageBoxButton.OK);
				}
				return;
			} else if (CLICKED_BTN.Tag.Equals("BTN_ORDINE_RICAMBI")) {
				ElabOrdineRicambi(COMMESSA_SEL);
				return;
			}

			// Ending the work requires a Yes; No leaves the job untouched.
			if (App.ThisAppMainWnd.OurMessageBox(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_ENDLAV, MessageBoxButton.YesNo) == MessageBoxResult.No) {
				return;
			}
			// Only a lock result of true proceeds. Null or false skips termination and shows
			// nothing from here.
			bool? bLockOk = App.ThisAppMainWnd.LockCommessaSel(COMMESSA_SEL, true, false, false);
			if (bLockOk == true) {
				bool bTerminaLavOk = COMMESSA_SEL.TerminaLavorazioni(LB_COMMESSE, App.ThisApp.HandleData, true, sbResMsg);
				BLL.Instance.Unlock(COMMESSA_SEL);
				if (bTerminaLavOk) {
					sbResMsg.Append(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_LAV_TERMINATE);
				}
				// The message box is shown after termination whether it succeeded or not, with the
				// success text added at the end only on success.
				App.ThisAppMainWnd.OurMessageBox(sbResMsg.ToString(), MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// UnselectAll after processing lets the same row be clicked again and still have a
		/// SelectedItem to act on.
		/// </summary>
		private void LB_COMMESSE_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			if (LB_COMMESSE.SelectedItem != null) {
				ElabListBoxItemSelection();
				LB_COMMESSE.UnselectAll();
			}
		}
		/// <summary>
		/// Return has the same effect as a click, using the keyboard selection.
		/// </summary>
		private void LB_COMMESSE_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return && LB_COMMESSE.SelectedItem != null) {
                ElabListBoxItemSelection();
				LB_COMMESSE.UnselectAll();
			}
		}

		/// <summary>
		/// Escape acts through the back button's routed click event, so it goes through the same
		/// handling as a tap.
		/// </summary>
		private void PAGE_LAVORAZIONI_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape) {
				BTN_BACK_LAVORAZIONI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
			}
		}

		/// <summary>
		/// Alternates directions: the first click picks ascending, and a second click on the same
		/// column picks descending. A third click gives ascending again, because the current value
		/// no longer equals CuboMagneticoAsc.
		/// </summary>
		private void BTN_ORDER_BY_CUBOM_Click(object sender, RoutedEventArgs e) {
			if (m_SortCommessa != SortCommesseTypes.CuboMagneticoAsc) {
				m_SortCommessa = SortCommesseTypes.CuboMagneticoAsc;
			} else {
				m_SortCommessa = SortCommesseTypes.CuboMagneticoDesc;
			}
			OrderCommesse();
		}
		private void BTN_ORDER_BY_TARGA_Click(object sender, RoutedEventArgs e) {
			if (m_SortCommessa != SortCommesseTypes.TargaAsc) {
				m_SortCommessa = SortCommesseTypes.TargaAsc;
			} else {
				m_SortCommessa = SortCommesseTypes.TargaDesc;
			}
			OrderCommesse();
		}
		private void BTN_ORDER_BY_DATA_PREVISTA_CONS_Click(object sender, RoutedEventArgs e) {
			if (m_SortCommessa != SortCommesseTypes.DataPrevistaConsegnaAsc) {
				m_SortCommessa = SortCommesseTypes.DataPrevistaConsegnaAsc;
			} else {
				m_SortCommessa = SortCommesseTypes.DataPrevistaConsegnaDesc;
			}
			OrderCommesse();
		}
		private void BTN_ORDER_BY_VEIDESCR_Click(object sender, RoutedEventArgs e) {
			if (m_SortCommessa != SortCommesseTypes.DescrizioneVeicoloAsc) {
				m_SortCommessa = SortCommesseTypes.DescrizioneVeicoloAsc;
			} else {
				m_SortCommessa = SortCommesseTypes.DescrizioneVeicoloDesc;
			}
			OrderCommesse();
		}
		private void BTN_ORDER_BY_REPARTO_Click(object sender, RoutedEventArgs e) {
			if (m_SortCommessa != SortCommesseTypes.RepartoAsc) {
				m_SortCommessa = SortCommesseTypes.RepartoAsc;
			} else {
				m_SortCommessa = SortCommesseTypes.RepartoDesc;
			}
			OrderCommesse();
		}
		private void BTN_ORDER_BY_STATO_LAV_Click(object sender, RoutedEventArgs e) {
			if (m_SortCommessa != SortCommesseTypes.StatoLavAsc) {
				m_SortCommessa = SortCommesseTypes.StatoLavAsc;
			} else {
				m_SortCommessa = SortCommesseTypes.StatoLavDesc;
			}
			OrderCommesse();
		}

		/// <summary>
		/// Opens the photo manager on the collection the page is showing, scaled with the main
		/// window's slider value.
		/// </summary>
		private void BTN_ASSIGN_FOTO_TO_COMMESSE_Click(object sender, RoutedEventArgs e) {
			e.Handled = true;
			FotoManagerWindow USRCTRL_FOTO_MANAGER = new FotoManagerWindow(App.ThisApp.HandleData, App.ThisAppMainWnd.SLIDER_4SCALING.Value);
			USRCTRL_FOTO_MANAGER.AllowsTransparency = true;
			USRCTRL_FOTO_MANAGER.Background = Brushes.Transparent;
			// Passes the page's own collection rather than a copy of the rows, so the manager
			// works on the same objects the list shows.
			USRCTRL_FOTO_MANAGER.Commesse = m_COMMESSE;
			App.ThisAppMainWnd.Blur();
			USRCTRL_FOTO_MANAGER.ShowDialog();
			App.ThisAppMainWnd.UnBlur(false);
		}


		/// <summary>
		/// Set just before a selection is reverted, so the SelectionChanged that the revert raises
		/// is ignored once.
		/// </summary>
		private bool m_bSkipRepartiSelectionChanged = false;
		/// <summary>
		/// Puts back the first removed item; when there was none, UnselectItem receives the given
		/// text.
		/// </summary>
		private void RestorePreviousSelectedItem(ComboBox CBOX, SelectionChangedEventArgs e, string sNewTextValue = "") {
			m_bSkipRepartiSelectionChanged = true;
			if (e.RemovedItems.Count > 0) {
				CBOX.SelectedItem = e.RemovedItems[0];
			} else {
				CBOX.UnselectItem(sNewTextValue);
			}
		}
		/// <summary>
		/// Moves a work order to the department picked in its row's combo box, after a confirmation
		/// and a practice lock, and reverts the combo box when the move is cancelled or fails.
		/// </summary>
		private void CB_REPARTI_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// The flag is reset as soon as it is consumed, so only the event raised by the revert
			// is skipped.
			if (m_bSkipRepartiSelectionChanged) {
				m_bSkipRepartiSelectionChanged = false;
				return;
			}
			if (!(sender is ComboBox)) {
				return;
			}
			ComboBox CBOX = sender as ComboBox;
			e.Handled = true;
			// The combo box sits inside a list row; GetListBoxItem finds the row's data item from
			// it.
			object ITEM = LB_COMMESSE.GetListBoxItem(sender);
			if (!(ITEM is Commessa)) {
				RestorePreviousSelectedItem(CBOX, e);
				return;
			}
			Commessa COMMESSA_SEL = (Commessa)ITEM;
			if (COMMESSA_SEL == null) {
				RestorePreviousSelectedItem(CBOX, e);
				return;
			}
			Reparto REPARTO_SEL = null;
			try {
				// Picking the department the job is already in does nothing, so the same item
				// never reopens the confirmation.
				if (CBOX.SelectedItem is Reparto) {
					REPARTO_SEL = (Reparto)CBOX.SelectedItem;
					if (REPARTO_SEL.RepCod == COMMESSA_SEL.RepCodCurrent) {
						return;
					}
				} else {
					CBOX.SelectedItem = null;
					return;
				}
			} catch (ArgumentOutOfRangeException) {
				CBOX.SelectedItem = null;
				return;
			}

			m_sbResMsg.Clear();
			// Both placeholders in the confirmation template are replaced: the first with the
			// vehicle description and the second with the literal "Reparto".
			m_sbResMsg.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_SPOSTA_LAV).Replace(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, COMMESSA_SEL.Veicolo.DescrizioneVerbose).Replace(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM2, "Reparto");
			MessageBoxResult eMsgRes = App.ThisAppMainWnd.OurMessageBox(m_sbResMsg.ToString(), MessageBoxButton.YesNo);
			m_sbResMsg.Clear();
			if (eMsgRes == MessageBoxResult.No) {
				RestorePreviousSelectedItem(CBOX, e, DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_DESCR_NESSUN_REPARTO);
				return;
			}
			// A lock held by another user is reported with its lock details; any other non-Nessuna
			// result gets the generic lock-failure text.
			NotificheIO eBllLockResult = BLL.Instance.TryLockPratica(COMMESSA_SEL, 3, 300);
			if (COMMESSA_SEL.IsLockedByAnotherUser) {
				m_sbResMsg.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_STOP_DATI_LOCKED.ToHTMLColoredLabel(App.ThisApp.MsgBoxTextColorName));
				m_sbResMsg.Append(COMMESSA_SEL.LockInfos.GetLockInfoHtmlText(App.ThisApp.InfoLabelColorName, App.ThisApp.InfoTextColorName));
			} else if (eBllLockResult != NotificheIO.Nessuna) {
				m_sbResMsg.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_LOCK_FAILED);
			}
			bool bResSposta = false;
			// The move runs only with the lock held, and the lock is released right after, before
			// any message is shown.
			if (COMMESSA_SEL.IsLockOk) {
				bResSposta = COMMESSA_SEL.SpostaInReparto(null, REPARTO_SEL.RepOrderNumber4GivenTipologiaLav, m_sbResMsg);
				BLL.Instance.Unlock(COMMESSA_SEL);
                if (bResSposta) {
                    // The current department code and the Reparto object are updated only after a
                    // successful move, so a failure keeps the old values for the revert.
                    COMMESSA_SEL.RepCodCurrent = REPARTO_SEL.RepCod;
					COMMESSA_SEL.Reparto = REPARTO_SEL;
				}
			}
			if (m_sbResMsg.Length > 0) {
				App.ThisAppMainWnd.OurMessageBox(m_sbResMsg.ToString(), MessageBoxButton.OK);
				m_sbResMsg.Clear();
			}
			// A refused lock or a failed move both return the combo box to the department it
			// showed before.
			if (!bResSposta) {
				RestorePreviousSelectedItem(CBOX, e);
			}
		}
	}
}
