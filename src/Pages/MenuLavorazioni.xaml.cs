using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Interaction logic for MenuLavorazioni.xaml
    /// Logica di interazione per MenuLavorazioni.xaml
    /// </summary>
    public partial class MenuLavorazioni : Page
    {
        #region COSTRUTTORI E DISTRUTTORI
        
        /// <summary>
        /// Only loads the XAML; the page has no code-behind logic.
        /// </summary>
        public MenuLavorazioni()
        {
            // Builds the XAML tree and assigns named fields like CMDLNK_APRI_LAV; they stay null
            // until this returns, so control setup belongs after it.
            this.InitializeComponent();
        }

        #endregion
    }
}
