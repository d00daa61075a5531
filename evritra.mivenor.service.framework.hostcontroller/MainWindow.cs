using System.Windows;

namespace evritra.mivenor.service.framework.hostcontroller
{
    /// <summary>
    /// The host's window; the plug-in's screen is its content.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow()
        {
            Title = "Evritra Flash";
            Width = 1000;
            Height = 680;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
