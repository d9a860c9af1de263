using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAROTEC.Windows;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using TouchResources = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.TouchFlowManager
{
  /// <summary>
  /// Interaction logic for PageModalitaOperativa.xaml
  /// </summary>
  public partial class PageModalitaOperativa : Page {
    public PageModalitaOperativa() {
      InitializeComponent();

      // The same modes as TFWnd; the one in use (on the first terminal) is shown selected.
      LB_MODE_OP.ItemsSource = new Data.ItemBaseList(new string[] { TouchResources.APPSTR_MODALOP_5STELLE, TouchResources.APPSTR_MODALOP_ESTERNA, TouchResources.APPSTR_MODALOP_TIME_MACHINE }, TouchResources.APPSTR_URIPACK_MODAL_OP);
      LB_MODE_OP.SelectedValuePath = "ItemDescr";
      if(App.ThisApp.HandleData.Terminali.Count > 0) { LB_MODE_OP.SelectedValue = App.ThisApp.HandleData.Terminali[0].ModalitaOperativa; }
    }

    /// <summary>
    /// Mouse release and Enter both run the same selection handler.
    /// </summary>
    private void LB_MODE_OP_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      ElabListBoxItem();
    }

    private void LB_MODE_OP_KeyDown(object sender, KeyEventArgs e) {
      if(e.Key != Key.Return) { return; }
      ElabListBoxItem();
    }

    private void PAGE_MODE_OP_KeyDown(object sender, KeyEventArgs e) {
      if(e.Key != Key.Escape) { return; }

      // Roolback se non ho scelto la modalità operativa corrente.
      BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
    }

    void ElabListBoxItem() {
      string strElementChoosen = null;

      // No selection, an item that is not a TouchItemBase, or an empty description is ignored
      // without a message.
      if(LB_MODE_OP.SelectedItem == null) { return; }

      try {
        strElementChoosen = ((Data.TouchItemBase)LB_MODE_OP.SelectedItem).ItemDescr;
      }
      catch(InvalidCastException) { return; }

      if(strElementChoosen == null || strElementChoosen.Length == 0) { return; }

      // Pulisco la selezione nella listbox.
      LB_MODE_OP.UnselectAll();

      // The selection is already cleared, so it stays cleared whether or not the user confirms.
      StringBuilder sbMsg = new StringBuilder();
      // The chosen description replaces the placeholder in the confirmation text.
      sbMsg.Append(TouchResources.USRMSGTXT_CONF_MODE_OP).Replace(TouchResources.APPSTR_PLACEHOLDER_PARAM1, strElementChoosen);
      if(App.ThisAppMainWnd.OurMessageBox(sbMsg.ToString(), MessageBoxButton.YesNo) == MessageBoxResult.No) { return; }

      // Anche se ho abilitato le differenziazioni per reparto assegno comunque la modalità operativa a tutti i terminali
      // Difatti se il tecnico crea una differenziazione analitica il sistema deve gia creare i record delle rotture operatore per i nuovi terminali analitici

      StringBuilder sbError = new StringBuilder();
      if(App.ThisApp.HandleData.UpdateModalitaOperativa4AllTF(strElementChoosen, sbError)) {
        // Tutto ok.
        sbError.Length = 0;
        sbError.Append(TouchResources.USRMSGTXT_MEM_SET_OK).AppendLine().Append(TouchResources.USRMSGTXT_RESTART_TF);
        App.ThisAppMainWnd.OurMessageBox(sbError.ToString(), MessageBoxButton.OK);
        return;
      }

      // Generic failure text is used only when the update gave no reason of its own.
      if(sbError.Length == 0){
        sbError.Append(TouchResources.USRMSGTXT_MEM_SET_FAILED);
      }
      App.ThisAppMainWnd.OurMessageBox(sbError.ToString(), MessageBoxButton.OK);
    }
  }
}
