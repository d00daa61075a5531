using System;
using System.Windows.Controls;

namespace evritra.mivenor.service.evrirex.rescue.Controls
{
    /// <summary>
    /// The Rescue plug-in's screen: it shows its view model's CurrentView.
    /// </summary>
    public partial class MainView : UserControl, IDisposable
    {
        public MainView()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            (DataContext as IDisposable)?.Dispose();
        }
    }
}
