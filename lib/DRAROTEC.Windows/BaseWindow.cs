using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace DRAROTEC.Windows
{
   /// <summary>
   /// Base of the program's dialogs: collects the messages of the init and of the save, and closes the
   /// dialog (DialogResult false) when its cancel button BTN_ANNULLA is clicked.
   /// </summary>
   public class BaseWindow : Window, INotifyPropertyChanged
   {
      /// <summary>Name of the command button that cancels the dialog.</summary>
      private const string CANCEL_BUTTON_NAME = "BTN_ANNULLA";
      /// <summary>Name of the bubbling routed event the command buttons raise (OurCmdButton.CmdBtnClickEvent).</summary>
      private const string CMDBTN_CLICK_EVENT_NAME = "CmdBtnClick";

      private bool m_bCancelHooked;
      private bool m_bClosed;

      public BaseWindow()
      {
         this.ResultMessage = new StringBuilder();
      }

      /// <summary>True when the window could not load what it needs; then it is not shown.</summary>
      public bool HasErrorsOnInit { get; protected set; }

      /// <summary>Messages collected by the window (errors of the init and of the save).</summary>
      public StringBuilder ResultMessage { get; private set; }

      public bool HasMessages { get { return this.ResultMessage.Length > 0; } }

      public string Messages { get { return this.ResultMessage.ToString(); } }

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>Notifies the bindings on the window's own (non dependency) properties.</summary>
      protected void OnPropertyChanged(string strPropertyName)
      {
         PropertyChangedEventHandler handler = this.PropertyChanged;
         if (handler != null)
            handler(this, new PropertyChangedEventArgs(strPropertyName));
      }

      protected override void OnInitialized(EventArgs e)
      {
         base.OnInitialized(e);
         HookCancelButton();
      }

      protected override void OnSourceInitialized(EventArgs e)
      {
         base.OnSourceInitialized(e);
         HookCancelButton();
      }

      protected override void OnClosed(EventArgs e)
      {
         m_bClosed = true;
         base.OnClosed(e);
      }

      // The command buttons live in the controls assembly, which references this one: their event is
      // found by name. handledEventsToo, because the dialogs mark the cancel click as handled.
      private void HookCancelButton()
      {
         if (m_bCancelHooked)
            return;
         RoutedEvent evCmdBtnClick = EventManager.GetRoutedEvents().FirstOrDefault(ev => ev.Name == CMDBTN_CLICK_EVENT_NAME);
         if (evCmdBtnClick == null)
            return;
         this.AddHandler(evCmdBtnClick, new RoutedEventHandler(OnCmdBtnClickCancel), true);
         m_bCancelHooked = true;
      }

      private void OnCmdBtnClickCancel(object sender, RoutedEventArgs e)
      {
         FrameworkElement src = e.OriginalSource as FrameworkElement;
         if (src == null || src.Name != CANCEL_BUTTON_NAME)
            return;
         // After the window's own handlers have run.
         this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
         {
            if (m_bClosed)
               return;
            try { this.DialogResult = false; }
            catch (InvalidOperationException) { this.Close(); }   // not shown as a dialog
         }));
      }
   }
}
