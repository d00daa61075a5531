using System.Windows.Controls;

namespace evritra.mivenor.service.evrirex.flash.Controls
{
    /// <summary>
    /// The fork screen: Update or Rescue, bound to FlashForkViewModel.
    /// </summary>
    public partial class FlashForkView : UserControl
    {
        public FlashForkView()
        {
            InitializeComponent();
        }
    }
}
