/*
 * Code-behind for a WPF page whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAROTEC.Touch.TouchFlowManager {
    public partial class MenuUtility : Page {

        public MenuUtility() {
            // Named elements from the XAML stay null until this call runs.
            this.InitializeComponent();
        }
    }
}
