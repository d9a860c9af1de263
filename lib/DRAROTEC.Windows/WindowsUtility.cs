using System.Windows.Threading;

namespace DRAROTEC.Windows
{
   public static class WindowsUtility
   {
      /// <summary>Lets the dispatcher render what is pending (e.g. a wait message) before a long job on the UI thread.</summary>
      public static void AllowUIToUpdate()
      {
         DispatcherFrame frame = new DispatcherFrame();
         Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(delegate (object parameter)
         {
            frame.Continue = false;
            return null;
         }), null);
         Dispatcher.PushFrame(frame);
      }
   }
}
