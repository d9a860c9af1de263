using System.Runtime.CompilerServices;
using System.Windows;
using DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.TouchFlowManager
{
    /// <summary>
    /// The main window state and style of a terminal, as TFWnd edits them. They are not columns of the terminal
    /// (TFWnd stores them as the terminal's Behaviors ControlloUtente_MainWindowState/Style) and their types are
    /// WPF's, which the data layer does not know: so they live here, beside each Terminale instance.
    /// </summary>
    public static class TerminaleWindowSettings
    {
        class Settings
        {
            public WindowState m_WindowState = WindowState.Normal;
            public WindowStyle m_WindowStyle = WindowStyle.None;
        }

        static readonly ConditionalWeakTable<Terminale, Settings> s_Settings = new ConditionalWeakTable<Terminale, Settings>();

        extension(Terminale terminale)
        {
            public ref WindowState m_WindowState => ref s_Settings.GetOrCreateValue(terminale).m_WindowState;
            public ref WindowStyle m_WindowStyle => ref s_Settings.GetOrCreateValue(terminale).m_WindowStyle;
            public WindowState WindowState => s_Settings.GetOrCreateValue(terminale).m_WindowState;
            public WindowStyle WindowStyle => s_Settings.GetOrCreateValue(terminale).m_WindowStyle;
        }
    }
}
