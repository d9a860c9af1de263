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
    /// Interaction logic for MenuConfigAllTF.xaml
    /// </summary>
    public partial class MenuConfigAllTF : Page
    {
        #region COSTRUTTORI E DISTRUTTORI
        
        public MenuConfigAllTF()
        {
            // Builds the four-column XAML tree and assigns fields like CMDLNK_SKIN; they stay null
            // until this returns, so any setup must follow it.
            InitializeComponent();
        }

        #endregion
    }
}
