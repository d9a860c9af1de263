using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Windows;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Touch.Data;
using TouchResources = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.TouchFlowManager
{
  /// <summary>
  /// Interaction logic for PageSceltaDifferenziazioni.xaml
  /// </summary>
  public partial class PageSceltaDifferenziazioni : Page, INotifyPropertyChanged {

    /// <summary>
    /// Set only when the first save in the constructor fails; the Loaded handler then leaves the
    /// page through BTN_BACK_TERMINALI.
    /// </summary>
    bool m_bHasErrorsOnInit = false;

    // ************
    // WPF DATA BINDING: INotifyProperty
    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string strPropName) {
      if (this.PropertyChanged != null) {
        this.PropertyChanged(this, new PropertyChangedEventArgs(strPropName));
      }
    }
    #endregion
    // ************

    public Behavior DifferenziazioneCorrente {
      get {
        return App.ThisApp.HandleData.DifferenziazioneCorrente;
      }
      // Dettaglio is computed from this value, so both names are raised; otherwise the bound
      // detail text would keep showing the old description.
      set {
        App.ThisApp.HandleData.DifferenziazioneCorrente = value;
        OnPropertyChanged("DifferenziazioneCorrente");
        OnPropertyChanged("Dettaglio");
      }
    }

    public string Dettaglio {
      get {
        if(DifferenziazioneCorrente == null) { return "Non è stato possibile leggere come sono impostate le differenziazioni."; }
        // Checked before the analytic flag, so a behavior with both flags set is described as per
        // department.
        if(DifferenziazioneCorrente.IsDiffPerReparto) { return "Le differenziazioni, per tipologia di lavoro e relativo reparto, delle lavorazioni e degli operatori sui TouchFlow! sono abilitate. Sono visibili solo gli operatori e le lavorazioni in corso nel reparto gestito dal TouchFlow!"; }
        if(DifferenziazioneCorrente.IsDiffAnalitica) { return "Le differenziazioni analitiche, delle lavorazioni e degli operatori sui TouchFlow! sono abilitate. Sono visibili gli operatori e le lavorazioni in corso, specificate di volta in volta, per determinati TouchFlow!"; }
        return "Le differenziazioni delle lavorazioni sui TouchFlow! non sono abilitate. Sono visibili su tutti i TouchFlow! tutti gli operatori e tutte le lavorazioni in corso";
      }
    }

    public PageSceltaDifferenziazioni() {

      InitializeComponent();

      // Cerco nel DB la differenziazione corrente.
      // Se non vi sono differenziazioni presenti le imposto nel sistema in funzione i dati
      // esistenti (su Reparti e/o TouchFlow) relativi alle differenziazioni.
      App.ThisApp.HandleData.LoadDifferenziazioneCorrente();

      // Nothing stored yet, so one is derived: departments take priority, then any terminal
      // already using analytic rules, otherwise disabled.
      if(DifferenziazioneCorrente == null) {
        StringBuilder sbError = new StringBuilder();

        if(App.ThisApp.HandleData.Reparti.Count > 0) {
          CreateDiffBehavior(BehaviorIDs.DifferenziazioneAttiva);
        }
        else if(App.ThisApp.HandleData.ExistAlmenoUnTerminaleCheUsaDiffAnalitiche(sbError)) {
          CreateDiffBehavior(BehaviorIDs.DifferenziazioneAnaliticaAttiva);
        }
        else {
          CreateDiffBehavior(BehaviorIDs.DifferenziazioneNonAttiva);
        }

        // Salvo le impostazioni nel DB (senza aggiorna i TouchFlow).
        if(!App.ThisApp.HandleData.Save(DifferenziazioneCorrente, sbError)) {
          m_bHasErrorsOnInit = true;
          App.ThisAppMainWnd.OurMessageBox(sbError.ToString(), MessageBoxButton.OK);
        }
      }
    }

    private void PAGE_SCE_DIFFERENZIAZIONI_KeyDown(object sender, KeyEventArgs e) {
      if(e.Key != Key.Escape) { return; }

      BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
    }

    private void BTN_DIFF_PER_REPARTO_Click(object sender, RoutedEventArgs e) {
      DoSave(BehaviorIDs.DifferenziazioneAttiva);
    }

    private void BTN_DIFF_ANALITICHE_Click(object sender, RoutedEventArgs e) {
      DoSave(BehaviorIDs.DifferenziazioneAnaliticaAttiva);
    }

    private void BTN_DIFF_DISABILITATE_Click(object sender, RoutedEventArgs e) {
      DoSave(BehaviorIDs.DifferenziazioneNonAttiva);
    }

    /// <summary>
    /// Assigns through the property, so the bound detail text refreshes as soon as the behavior is
    /// created.
    /// </summary>
    private void CreateDiffBehavior(BehaviorIDs CurrentDiffID) {
      DifferenziazioneCorrente = new Behavior();
      DifferenziazioneCorrente.Tipo = BehaviorTypes.Diff;
      DifferenziazioneCorrente.ID = CurrentDiffID;
      DifferenziazioneCorrente.IsNew = true;
    }

    private void DoSave(BehaviorIDs CurrentDiffID) {
      // Picking the mode already in force does nothing, with no prompt and no save. This relies on
      // DifferenziazioneCorrente being set.
      if(DifferenziazioneCorrente.ID == CurrentDiffID) {
        return;
      }

      if(App.ThisAppMainWnd.OurMessageBox(TouchResources.USRMSGTXT_CONFERMI, MessageBoxButton.YesNo) == MessageBoxResult.No) {
        return;
      }

      // Changed only after confirmation, so answering No leaves the behavior untouched.
      BehaviorIDs oldDiffID = DifferenziazioneCorrente.ID;
      DifferenziazioneCorrente.ID = CurrentDiffID;
      DifferenziazioneCorrente.IsModified = true;

      StringBuilder sbError = new StringBuilder();

      // Salvo le impostazioni nel DB (senza aggiorna i TouchFlow).
      bool bSaved = App.ThisApp.HandleData.Save(DifferenziazioneCorrente, sbError);
      if(bSaved) {
        // Cerco tutti i terminali che usano la differenziazione analitica ...
        if(CurrentDiffID == BehaviorIDs.DifferenziazioneAnaliticaAttiva) {
          // ... e li aggiorno.
          bSaved = App.ThisApp.HandleData.UpdateDiffAnalitiche4AllTF(DoGenerateXML: true, sbError: sbError);
        }
      }
      else {
        // The mode not stored stays the one in force, so picking it again saves it again.
        DifferenziazioneCorrente.ID = oldDiffID;
      }

      if(bSaved) {
        // Tutto ok.
        sbError.Length = 0;
        // The buffer is emptied just before this, so only the success text is shown even if the
        // analytic update wrote into it.
        sbError.Append(TouchResources.USRMSGTXT_MEM_SET_OK).AppendLine().Append(TouchResources.USRMSGTXT_RESTART_TF);
      }
      else if(sbError.Length == 0){
        // Generic failure text is used only when the save or the update gave no reason of its own.
        sbError.Append(TouchResources.USRMSGTXT_MEM_SET_FAILED);
      }

      // The detail text follows the mode now in force.
      OnPropertyChanged("Dettaglio");
      App.ThisAppMainWnd.OurMessageBox(sbError.ToString(), MessageBoxButton.OK);
    }

    private void PAGE_SCE_DIFFERENZIAZIONI_Loaded(object sender, RoutedEventArgs e) {
      // Runs after construction, so a failed initial save sends the user straight back.
      if(m_bHasErrorsOnInit) { BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent); }
    }
  }
}
