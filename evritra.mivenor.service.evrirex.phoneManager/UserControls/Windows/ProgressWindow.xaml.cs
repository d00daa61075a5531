/*
 * Code-behind for a WPF progress window that loads its XAML layout and takes its data context from
 * the static ProgressWindowViewModel.Instance property.
 */
using System.Windows;
using evritra.mivenor.service.evrirex.phoneManager.ViewModels;

namespace evritra.mivenor.service.evrirex.phoneManager.UserControls.Windows
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressWindow()
        {
            InitializeComponent();
            DataContext = ProgressWindowViewModel.Instance;
        }
    }
}
