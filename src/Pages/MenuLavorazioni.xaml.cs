using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DRAROTEC.Common;
using DRAROTEC.Cryptography;
using DRAROTEC.Data;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Data.UnitOfWork;
using DRAROTEC.Touch.Special;
using DRAROTEC.Touch.Windows;
using DRAROTEC.Windows;
using DRAROTEC.Touch.Windows.Controls;
using DRAROTEC.Touch.Windows.Controls.Dialogs;
using DRAROTEC.Touch.Resources.Native;
using DRAROTEC.Touch.Resources;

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
