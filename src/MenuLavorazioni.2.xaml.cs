using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAROTEC.Touch.TouchFlowManager
{
  /// <summary>
  /// Logica di interazione per MenuLavorazioni.xaml
  /// </summary>
  public partial class MenuLavorazioni : Page
  {
    /// <summary>
    /// Only loads the XAML; the page has no code-behind logic.
    /// </summary>
    public MenuLavorazioni()
    {
      this.InitializeComponent();
    }

  }
}
