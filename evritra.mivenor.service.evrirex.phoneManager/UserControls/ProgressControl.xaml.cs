/*
 * Code-behind for a WPF progress control that loads its XAML layout, then binds it to a static
 * view-model property.
 */
using System.Windows.Controls;
using evritra.mivenor.service.evrirex.phoneManager.ViewModels;

namespace evritra.mivenor.service.evrirex.phoneManager.UserControls
{
    /// <summary>
    /// ProgressControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressControl : UserControl
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressControl()
        {
            InitializeComponent();
            // Every binding declared in the XAML resolves against the object this static property
            // returns.
            DataContext = ProgressControlViewModel.SingleInstance;
        }

        #endregion
    }
}
