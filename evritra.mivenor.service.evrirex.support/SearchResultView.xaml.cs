/*
 * Code-behind for a WPF user control that loads its markup-defined visuals and binds them to a new
 * SearchResultViewModel.
 */
using evritra.mivenor.service.evrirex.support.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace evritra.mivenor.service.evrirex.support.UserControls
{
    /// <summary>
    /// Interaction logic for SearchResultView.xaml
    /// </summary>
    public partial class SearchResultView : UserControl
    {
        public SearchResultView()
        {
            this.InitializeComponent();
            // Each control instance creates its own view model, so the markup's bindings do not
            // share state with other instances of this control.
            this.DataContext = new SearchResultViewModel();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
 
        }
    }
}
