using System.Windows;

namespace evritra.mivenor.service.evrirex.tips
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
