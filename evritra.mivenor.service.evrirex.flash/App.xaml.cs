using System.Windows;

namespace evritra.mivenor.service.evrirex.flash
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
    }
}
