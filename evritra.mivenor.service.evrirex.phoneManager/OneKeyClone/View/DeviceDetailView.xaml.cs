/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace evritra.mivenor.service.evrirex.phoneManager.OneKeyClone.View
{
    public partial class DeviceDetailView : UserControl
    {
        public DeviceDetailView()
        {
            InitializeComponent();
        }
    }
}
