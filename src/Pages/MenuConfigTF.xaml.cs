using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// This is the configuring "main page" of the entire application. From here all other configuring
    /// pages are accessible.
    /// </summary>
    public partial class MenuConfigTF : Page
    {
        /// <summary>
        /// Only loads the layout; neither this constructor nor the markup attaches handlers to the
        /// links.
        /// </summary>
        public MenuConfigTF()
        {
            InitializeComponent();
        }
    }
}
