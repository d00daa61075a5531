using System.Windows.Controls;

namespace evritra.mivenor.service.evrirex.rescue.Controls
{
    /// <summary>
    /// The rescue wizard's view, bound to UpdateMainViewModel.
    /// </summary>
    public partial class UpdateMainView : UserControl
    {
        public UpdateMainView()
        {
            InitializeComponent();
        }
    }
}
