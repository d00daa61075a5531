/*
 * Window code-behind that builds its XAML content and subscribes a handler to Loaded, which fires
 * once the window is laid out and rendered.
 */
using System.Windows;
using System.Windows.Controls;

namespace evritra.mivenor.service.evrirex.flash
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.MainWindow_Loaded);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
