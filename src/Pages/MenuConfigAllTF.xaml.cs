/*
 * WPF page code-behind whose constructor only loads the layout declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for MenuConfigAllTF.xaml
    /// </summary>
    public partial class MenuConfigAllTF : Page
    {
        #region COSTRUTTORI E DISTRUTTORI
        
        public MenuConfigAllTF()
        {
            // Builds the page's controls from the XAML; without this call the page would render
            // empty.
            InitializeComponent();
        }

        #endregion
    }
}
