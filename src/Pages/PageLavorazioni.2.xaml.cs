using System;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Effects;
using System.Windows.Input;
using System.Windows.Media;
using DRAROTEC.Common.Sys;
using DRAROTEC.Touch.Controls;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Managers;
using DRAROTEC.Touch.Resources.Properties;
using DRAROTEC.Touch.Windows;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Windows;
using DRAROTEC.Windows.Controls;
using WandCommonView;
using DRAROTEC.Math;

using DRAROTEC.Touch.Windows.Controls;

namespace DRAROTEC.Touch.TouchFlowManager
{
  /// <summary>
  /// Logica di interazione per PageLavorazioni.xaml
  /// </summary>
  public partial class PageLavorazioni : Page, INotifyPropertyChanged
  {
    #region Fields & Properties

      /// <summary>
      /// Static, so the chosen sort key and direction stay in force when the page is created again.
      /// </summary>
      private static SortCommesseTypes m_SortCommessa;
      
    private Commesse m_COMMESSE;
    private ListSortDirection m_sortdirCuboM;
    private ListSortDirection m_sortdirTarga;
    private ListSortDirection m_sortdirDataPrevistaCons;
    private ListSortDirection m_sortdirDescrVeic;
    /// <summary>
    /// Kept in a field so the delegate handed to the filter popup stays referenced for as long as
    /// the page exists.
    /// </summary>
    private PopUpFiltriPratiche.ApplicaFiltriCallback ApplicaFiltriCallback;

    #region PropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string strPropName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(strPropName));
      }
    }

    #endregion

    #region RowCount

    private int m_iRowCount;
    /// <summary>
    /// Only DescrizioneCount is notified here. Bindings to RowCount itself are not told when it
    /// changes.
    /// </summary>
    public int RowCount
    {
      get { return m_iRowCount; }
      set
      {
        if (m_iRowCount != value)
        {
          m_iRowCount = value;
          OnPropertyChanged("DescrizioneCount");
        }
      }
    }

    #endregion

    #region RowLoaded

    private int m_iRowLoaded;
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

    #endregion
    
    #region DescrizioneCount

    /// <summary>
    /// With 1 of 1 loaded this gives "(Elencata 1 lavorazione)". With 50 of 120 it gives "(Elencate
    /// 50 lavorazioni delle 120 previste. Cambiare ...)". With both at zero it is empty.
    /// </summary>
    public string DescrizioneCount
    {
      get
			{
				var sb = new StringBuilder();

				if (RowLoaded > 0)
				{
					sb.Append("(Elencat")
						.Append(RowLoaded == 1 ? "a " : "e ")
						.Append(RowLoaded.ToString())
						.Append(" lavorazion")
						.Append(RowLoaded == 1 ? "e" : "i");

				}

				if (RowLoaded != RowCount)
				{
					sb.Append(" delle ").Append(RowCount.ToString())
						.Append(" previste. Cambiare i filtri applicati per restringere la ricerca.");
				}

				if (RowLoaded > 0)
				{
					sb.Append(")");
				}

				return sb.ToString();
			}
    }

    #endregion

    private StringBuilder m_sbResMsg = new StringBuilder();

    public PageLavorazioni()
    {
      this.InitializeComponent();

      // The page is its own binding source, so XAML can bind to DescrizioneCount and RowLoaded.
      this.DataContext = this;

      ApplicaFiltriCallback = new PopUpFiltriPratiche.ApplicaFiltriCallback(ApplicaFiltri);

      var usrctrl_FiltriPratiche =
        new PopUpFiltriPratiche(App.ThisApp.HandleData, ApplicaFiltriCallback);

      if (this.STKPNL_DLG_TOP != null)
      {
        this.STKPNL_DLG_TOP.Children.Add(usrctrl_FiltriPratiche);

        usrctrl_FiltriPratiche.Name = "USRCTRL_FILTRI_PRATICHE";
      }

      // The message is shown only if loading failed and the loader wrote a reason.
      if (!ApplicaFiltri(true) && m_sbResMsg.Length > 0)
      {
        App.ThisAppMainWnd.OurMessageBox(m_sbResMsg.ToString(), MessageBoxButton.OK);
      }

      // These are defaults. OrderCommesse then overwrites the direction of whichever key
      // m_SortCommessa names.
      m_sortdirCuboM = System.ComponentModel.ListSortDirection.Ascending;
      m_sortdirTarga = System.ComponentModel.ListSortDirection.Descending;
      m_sortdirDataPrevistaCons = System.ComponentModel.ListSortDirection.Ascending;
      m_sortdirDescrVeic = System.ComponentModel.ListSortDirection.Descending;

      OrderCommesse();

      // Must come after ApplicaFiltri, which creates m_COMMESSE on first use.
      this.LB_COMMESSE.DataContext = m_COMMESSE;

      this.LB_COMMESSE.Focus();

      App.ThisAppMainWnd.Cursor = Cursors.Arrow;

      // Any OurCmdButton click bubbling up from the list rows reaches OnCmdBtnClick.
      this.AddHandler
        (OurCmdButton.CmdBtnClickEvent, new RoutedEventHandler(OnCmdBtnClick));
    }

    #region ApplicaFiltri

    /// <summary>
    /// Reloads the jobs into the same m_COMMESSE instance, so the list binding set in the
    /// constructor keeps working. The collection is created only on the first call, with the
    /// default order.
    /// </summary>
    private bool ApplicaFiltri(bool bApplicaFiltri)
    {
      if (m_COMMESSE == null)
      {
        var strOrder = string.Empty;

        App.ThisApp.HandleData.LoadDefaultOrderCommesse(out strOrder);

        m_COMMESSE = new Commesse(strOrder);
      }

      var loadKind = LoadTypes.CommesseDirette;

      if (App.ThisApp.IsModalitaOperativaTFM5Stelle)
      {
        loadKind = LoadTypes.CommesseInGestioneTintoFlow;
      }

      int iRowLoaded = 0;
      int iRowCount = 0;

      // At most MaxRowLoadedResultSet rows are loaded. iRowCount receives the full number that
      // match, which is what DescrizioneCount compares against.
      var load_commesse_ok = 
			App.ThisApp.HandleData.Load
        (
         loadKind,
         0,
         0,
         m_COMMESSE,
         bApplicaFiltri,
         true,
         App.ThisApp.MaxRowLoadedResultSet,
         out iRowLoaded,
         out iRowCount,
         m_sbResMsg,
         true
        );

      this.RowLoaded = iRowLoaded;
      
      this.RowCount = iRowCount;
			
	    return load_commesse_ok;
    }

    #endregion

    /// <summary>
    /// Opens the job selected in the list. The job is locked first and always unlocked at the end
    /// once a job was selected.
    /// </summary>
    private void ElabListBoxItemSelection()
    {
      var sbErrMsg = new StringBuilder();

      Commessa COMMESSA_SEL =
        this.LB_COMMESSE.GetCommessaSel(ListBoxItemClickSources.MouseLeftButtonUp, null, sbErrMsg);

      if (COMMESSA_SEL == null)
      {
        if (sbErrMsg.Length > 0)
        {
          App.ThisAppMainWnd.OurMessageBox(sbErrMsg.ToString(), MessageBoxButton.OK);
        }

        return;
      }

      App.ThisApp.CommessaSel = COMMESSA_SEL;

      App.ThisAppMainWnd.LockCommessaSel(COMMESSA_SEL);

      // A result of true opens the job window, false marks the job deleted, and null does neither.
      bool? bAssignPpmErrorText = 
			App.ThisApp.HandleData.ReLoadCommessa
        (COMMESSA_SEL, sbErrMsg);
      
			if (sbErrMsg.Length > 0)
      {
        App.ThisAppMainWnd.OurMessageBox(sbErrMsg.ToString(), MessageBoxButton.OK);

        // Cleared after showing, so the check at the end reports only errors raised later.
        sbErrMsg.Clear();
      }

      if (bAssignPpmErrorText == false)
      {
        COMMESSA_SEL.IsDeleted = true;
      }

      if (bAssignPpmErrorText == true)
      {
        var wndLav =
        new LavorazioneWnd(false);

        if (!wndLav.HasErrorsOnInit)
        {
          wndLav.Owner = App.ThisAppMainWnd;

          App.ThisAppMainWnd.Blur();

          wndLav.ShowDialog();

          App.ThisAppMainWnd.UnBlur(false);
        }

        if (wndLav.HasMessages)
        {
          App.ThisAppMainWnd.OurMessageBox(wndLav.Messages, MessageBoxButton.OK);
        }

        if (wndLav.DialogResult == true)
        {
          if (COMMESSA_SEL.Cliente.IsModified)
          {
            COMMESSA_SEL.Cliente.IsModified = false;

            // A changed customer can affect other rows, so the whole list is refreshed through the
            // refresh button's routed event.
            this.BTN_REFRESH.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
          }
          else if (COMMESSA_SEL.StatoPratica == Resources.Properties.Resources.APPSTR_LAV_TERMINATE)
          {
            // Called with false, and any messages it writes are discarded.
            COMMESSA_SEL.TerminaLavorazioni(this.LB_COMMESSE, App.ThisApp.HandleData, false, new StringBuilder());
          }
        }
      }

      if (sbErrMsg.Length > 0)
      {
        App.ThisAppMainWnd.OurMessageBox(sbErrMsg.ToString(), MessageBoxButton.OK);
      }

      App.ThisApp.HandleData.Unlock(COMMESSA_SEL);
    }

    /// <summary>
    /// The gallery is rebuilt and shown again for as long as it reports LiveAgain.
    /// </summary>
    void ShowFotografie(Commessa COMMESSA_SEL)
    {
      bool bLiveAgain;

      do
      {
        bLiveAgain = false;

        var wnd = 
				new FotoGalleryWnd
          (
            App.ThisApp.HandleData,
            COMMESSA_SEL,
            App.ThisApp.ScalingFactor,
            "",
            false
          );

        try
        {
          if (!wnd.HasErrorsOnInit)
          {
            wnd.Owner = App.ThisAppMainWnd;

            App.ThisAppMainWnd.Blur();

            wnd.ShowDialog();
          }
        }
        catch (TargetInvocationException tie)
        {
          wnd.ResultMessage.Append(tie.Message);
        }
        catch (ArgumentOutOfRangeException aoe)
        {
          ExceptionsLogManager.WriteLog(aoe, Assembly.GetExecutingAssembly().FullName);

          // Forces the gallery to reopen after a failed photo import. The message goes into the
          // page-level buffer, not the window's.
          wnd.LiveAgain = true;

          m_sbResMsg.Append(Resources.Properties.Resources.USRMSGTXT_NO_IMPORT_FOTO);
        }
        catch (System.OutOfMemoryException)
        {
          wnd.ResultMessage.Append(Resources.Properties.Resources.USRMSGTXT_OUTOFMEMORY_EXCEPTION);
        }
        finally
        {
          // The window has no DialogResult when it was never shown or an exception interrupted it,
          // so it is closed explicitly.
          if (!wnd.DialogResult.HasValue)
          {
            wnd.Close();
          }

          App.ThisAppMainWnd.UnBlur(false);

          Mouse.OverrideCursor = Cursors.Arrow;

          bLiveAgain = wnd.LiveAgain;

          if (wnd.HasMessages)
          {
            App.ThisAppMainWnd.OurMessageBox(wnd.Messages, MessageBoxButton.OK);
          }
        }
      }
      while (bLiveAgain);

      if (COMMESSA_SEL.IsLockedPratica == true)
      {
        App.ThisApp.HandleData.UnlockPratica(COMMESSA_SEL);
      }
    }

    private void ElabOrdineRicambi(Commessa COMMESSA_SEL)
    {
      var sbErrMsg = new StringBuilder();
      var pageOrdineRicambi =
      new OrdineRicambiWindow
        (
          App.ThisApp.HandleData,
          COMMESSA_SEL,
          App.ThisApp.ScalingFactor
        );

      pageOrdineRicambi.Owner = App.ThisAppMainWnd;

      App.ThisAppMainWnd.Blur();

      // Blur is applied before PreLoadData, so the UnBlur below runs whether or not the dialog is
      // shown.
      if (pageOrdineRicambi.PreLoadData())
      {
        pageOrdineRicambi.ShowDialog();
      }

      App.ThisAppMainWnd.UnBlur(false);

      var statoordine = -1;

			// The spare-parts order state is read back from the database only when the job has a
			// PraCod.
			if (COMMESSA_SEL.PraCod.IsNotEmpty())
			{
				if (App.ThisApp.HandleDb.SetStatoOrdineRicambi(COMMESSA_SEL.PraCod, out statoordine, sbErrMsg))
				{
					COMMESSA_SEL.StatoOrdineRicambi = (StatiRicevimentoOrdineRicambi)statoordine;
				}
			}
    }

    /// <summary>
    /// Rebuilds the list's sort from m_SortCommessa and highlights only the matching header button.
    /// </summary>
    private void OrderCommesse()
    {
      this.LB_COMMESSE.Items.SortDescriptions.Clear();

      this.BTN_ORDER_BY_CUBOM.Effect = null;
      this.BTN_ORDER_BY_DATA_PREVISTA_CONS.Effect = null;
      this.BTN_ORDER_BY_VEIDESCR.Effect = null;
      this.BTN_ORDER_BY_TARGA.Effect = null;

      if(m_SortCommessa == SortCommesseTypes.CuboMagneticoAsc)
      {
        m_sortdirCuboM = System.ComponentModel.ListSortDirection.Ascending;
      }
      else if (m_SortCommessa == SortCommesseTypes.CuboMagneticoDesc)
      {
        m_sortdirCuboM = System.ComponentModel.ListSortDirection.Descending;
      }
      else if (m_SortCommessa == SortCommesseTypes.DataPrevistaConsegnaAsc)
      {
        m_sortdirDataPrevistaCons = System.ComponentModel.ListSortDirection.Ascending;
      }
      else if (m_SortCommessa == SortCommesseTypes.DataPrevistaConsegnaDesc)
      {
        m_sortdirDataPrevistaCons = System.ComponentModel.ListSortDirection.Descending;
      }
      else if (m_SortCommessa == SortCommesseTypes.DescrizioneVeicoloAsc)
      {
        m_sortdirDescrVeic = System.ComponentModel.ListSortDirection.Ascending;
      }
      else if (m_SortCommessa == SortCommesseTypes.DescrizioneVeicoloDesc)
      {
        m_sortdirDescrVeic = System.ComponentModel.ListSortDirection.Descending;
      }
      else if (m_SortCommessa == SortCommesseTypes.TargaAsc)
      {
        m_sortdirTarga = System.ComponentModel.ListSortDirection.Ascending;
      }
      else if (m_SortCommessa == SortCommesseTypes.TargaDesc)
      {
        m_sortdirTarga = System.ComponentModel.ListSortDirection.Descending;
      }
      
			// When the entry-date filter is active, newest entry date becomes the primary key. The
			// chosen column then only orders jobs that share an entry date.
			if (App.ThisApp.HandleData.FiltriLavorazioni.IsEnabledDataEntrataFilter)
			{
				this.LB_COMMESSE.Items.SortDescriptions.Add(
					new System.ComponentModel.SortDescription("DataEntrata",
					System.ComponentModel.ListSortDirection.Descending));
			}

			if (m_SortCommessa == SortCommesseTypes.CuboMagneticoAsc || m_SortCommessa == SortCommesseTypes.CuboMagneticoDesc)
      {
        this.LB_COMMESSE.Items.SortDescriptions.Add(
          new System.ComponentModel.SortDescription("CuboMagnetico",
          m_sortdirCuboM)
          );

        this.BTN_ORDER_BY_CUBOM.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
      }
      else if (m_SortCommessa == SortCommesseTypes.DataPrevistaConsegnaAsc || m_SortCommessa == SortCommesseTypes.DataPrevistaConsegnaDesc)
      {
        this.LB_COMMESSE.Items.SortDescriptions.Add(
          new System.ComponentModel.SortDescription("DataPrevistaConsegna",
          m_sortdirDataPrevistaCons)
          );

        this.BTN_ORDER_BY_DATA_PREVISTA_CONS.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
      }
      else if (m_SortCommessa == SortCommesseTypes.DescrizioneVeicoloAsc || m_SortCommessa == SortCommesseTypes.DescrizioneVeicoloDesc)
      {
        this.LB_COMMESSE.Items.SortDescriptions.Add(
          new System.ComponentModel.SortDescription("Veicolo.Descrizione",
          m_sortdirDescrVeic)
          );

        this.BTN_ORDER_BY_VEIDESCR.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
      }
      else if (m_SortCommessa == SortCommesseTypes.TargaAsc || m_SortCommessa == SortCommesseTypes.TargaDesc)
      {
        this.LB_COMMESSE.Items.SortDescriptions.Add(
          new System.ComponentModel.SortDescription("Veicolo.Targa",
          m_sortdirTarga));

        this.BTN_ORDER_BY_TARGA.Effect = (DropShadowEffect)this.FindResource("SELECTED_ITEM_SHADOW_EFFECT");
      }
    }

    #endregion


    #region Eventi

    private void OnCmdBtnClick(object sender, RoutedEventArgs e)
		{
			// Only the button tags listed below are handled here. Other buttons, such as refresh
			// and back, keep bubbling unhandled.
			if (!(e.OriginalSource is OurCmdButton))
			{
				return;
			}

			OurCmdButton btnSender = 
					e.OriginalSource as OurCmdButton;
			
		  if (btnSender.Tag == null ||
          (
           !btnSender.Tag.Equals("BTN_TERMINA") &&
           !btnSender.Tag.Equals("BTN_SCHEDA_LAVORI") &&
           !btnSender.Tag.Equals("BTN_OLTRE3D") &&
           !btnSender.Tag.Equals("BTN_ORDINE_RICAMBI") &&
           !btnSender.Tag.Equals("BTN_FOTOGRAFIE")
          )
         )
      {
        return;
      }

      var sbErrMsg = new StringBuilder();

      // Marked handled only once the tag is known to belong to this page.
      e.Handled = true;
      
      Commessa COMMESSA_SEL =
        this.LB_COMMESSE.GetCommessaSel(ListBoxItemClickSources.CmdBtnClicked, e, sbErrMsg);

      if (COMMESSA_SEL == null)
      {
        if (sbErrMsg.Length > 0)
        {
          App.ThisAppMainWnd.OurMessageBox(sbErrMsg.ToString(), MessageBoxButton.OK);
        }

        return;
      }
      
      App.ThisApp.CommessaSel = COMMESSA_SEL;
      
      if (btnSender.Tag.Equals("BTN_SCHEDA_LAVORI"))
      {
        App.ThisAppMainWnd.ElabSchedaLavori(COMMESSA_SEL);

        return;
      }
      else if (btnSender.Tag.Equals("BTN_FOTOGRAFIE"))
      {
        ShowFotografie(COMMESSA_SEL);

        return;
      }
      else if (btnSender.Tag.Equals("BTN_OLTRE3D"))
      {
        if (App.ThisApp.IsModalitaOperativaTFManager)
        {
          App.ThisAppMainWnd.OurMessageBox(Resources.Properties.Resources.USRMSGTXT_INFO_CANNOT_RUN_OLTRE, MessageBoxButton.OK);
        }
        else if (!App.ThisApp.OpenInOltre3D(COMMESSA_SEL.PraCod, sbErrMsg))
        {
          App.ThisAppMainWnd.OurMessageBox(sbErrMsg.ToString(), MessageBoxButton.OK);
        }

        return;
      }
      else if (btnSender.Tag.Equals("BTN_ORDINE_RICAMBI"))
      {
        ElabOrdineRicambi(COMMESSA_SEL);
        return;
      }

      // Any tag not handled above is BTN_TERMINA, which closes the job after the user confirms.
      if (App.ThisAppMainWnd.OurMessageBox(
          Resources.Properties.Resources.USRMSGTXT_CONF_ENDLAV,
          MessageBoxButton.YesNo) == MessageBoxResult.No)
      {
        return;
      }

      bool? bLockStatePratica = App.ThisAppMainWnd.LockCommessaSel(COMMESSA_SEL);

      // The job is closed only if the lock was obtained. It is unlocked before the result is
      // shown.
      if (bLockStatePratica == true)
      {
        bool bAggiornaStatoTDL =
        COMMESSA_SEL.TerminaLavorazioni
          (
            this.LB_COMMESSE,
            App.ThisApp.HandleData,
            true,
            sbErrMsg
          );

        App.ThisApp.HandleData.Unlock(COMMESSA_SEL);

        if (bAggiornaStatoTDL)
        {
          sbErrMsg.Append(Resources.Properties.Resources.APPSTR_LAV_TERMINATE);
        }

        App.ThisAppMainWnd.OurMessageBox(sbErrMsg.ToString(), MessageBoxButton.OK);
      }
    }
    #endregion

    #region Event Handler

    private void LB_COMMESSE_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (this.LB_COMMESSE.SelectedItem != null)
      {
        ElabListBoxItemSelection();

        // Clearing the selection lets the same row be opened again on the next tap.
        this.LB_COMMESSE.UnselectAll();        
      }
    }

    private void LB_COMMESSE_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return && this.LB_COMMESSE.SelectedItem != null)
      {
        ElabListBoxItemSelection();

        this.LB_COMMESSE.UnselectAll();        
      }
    }

    private void PAGE_LAVORAZIONI_KeyDown(object sender, KeyEventArgs e)
    {
			if (e.Key == Key.Escape)
			{
				// Escape behaves like pressing the back button.
				this.BTN_BACK_LAVORAZIONI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
			}
    }

    #endregion


    private void BTN_ORDER_BY_CUBOM_Click(object sender, RoutedEventArgs e)
    {
      // Choosing a new column starts ascending. Clicking the same column again toggles between
      // ascending and descending.
      if (m_SortCommessa != SortCommesseTypes.CuboMagneticoAsc)
      {
        m_SortCommessa = SortCommesseTypes.CuboMagneticoAsc;
      }
      else
      {
        m_SortCommessa = SortCommesseTypes.CuboMagneticoDesc;
      }

      OrderCommesse();
    }

    private void BTN_ORDER_BY_TARGA_Click(object sender, RoutedEventArgs e)
    {
      if (m_SortCommessa != SortCommesseTypes.TargaAsc)
      {
        m_SortCommessa = SortCommesseTypes.TargaAsc;
      }
      else
      {
        m_SortCommessa = SortCommesseTypes.TargaDesc;
      }

      OrderCommesse();
    }

    private void BTN_ORDER_BY_DATA_PREVISTA_CONS_Click(object sender, RoutedEventArgs e)
    {
      if (m_SortCommessa != SortCommesseTypes.DataPrevistaConsegnaAsc)
      {
        m_SortCommessa = SortCommesseTypes.DataPrevistaConsegnaAsc;
      }
      else
      {
        m_SortCommessa = SortCommesseTypes.DataPrevistaConsegnaDesc;
      }

      OrderCommesse();
    }

    private void BTN_ORDER_BY_VEIDESCR_Click(object sender, RoutedEventArgs e)
    {
      if (m_SortCommessa != SortCommesseTypes.DescrizioneVeicoloAsc)
      {
        m_SortCommessa = SortCommesseTypes.DescrizioneVeicoloAsc;
      }
      else
      {
        m_SortCommessa = SortCommesseTypes.DescrizioneVeicoloDesc;
      }

      OrderCommesse();
    }

    #region Eventi

    private void BTN_ASSIGN_FOTO_TO_COMMESSE_Click(object sender, RoutedEventArgs e)
    {
      e.Handled = true;

      var wnd =
        new FotoManagerWindow
          (
            App.ThisApp.HandleData,
            App.ThisAppMainWnd.SLIDER_4SCALING.Value
          );

      // AllowsTransparency can only be set before the window is shown.
      wnd.AllowsTransparency = true;

      wnd.Background = Brushes.Transparent;

      // The photo manager works on the page's own job collection, not on a copy of it.
      wnd.Commesse = m_COMMESSE;

      App.ThisAppMainWnd.Blur();

      wnd.ShowDialog();

      App.ThisAppMainWnd.UnBlur(false);
    }
    #endregion
  }
}
