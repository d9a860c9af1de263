using System.Windows.Controls;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// Pagina del menu di secondo livello per la gestione dipendenti 
    /// </summary>
    public partial class MenuOperai : Page
    { 
        public MenuOperai()
        {
            // Builds both link columns from XAML; named links stay null before this.
            InitializeComponent();
        }
    }
}
