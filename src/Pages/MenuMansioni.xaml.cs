using System.Windows.Controls;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Pagina del menu di secondo livello per le mansioni 
    /// </summary>
    public partial class MenuMansioni : Page
    { 
        public MenuMansioni()
        {
            // Named links like CMDLNK_INS_MANS stay null until this loads the XAML.
            InitializeComponent();
        }

   }
}
