// Written from its caller (ConsultationReportEditorWindow's save-as): the desktop platform the client runs on; its
// top window is the active one, else the main window.
using System.Linq;
using System.Windows;

namespace vCloud.Windows
{
    public class PlatformProvider
    {
        public static PlatformProvider Current { get; } = new PlatformProvider();

        public Window GetTopWindow()
        {
            return Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
        }
    }
}
