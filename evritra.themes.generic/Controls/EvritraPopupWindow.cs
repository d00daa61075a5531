using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using evritra.themes.generic.ViewModels;

namespace evritra.themes.generic.Controls
{
    /// <summary>
    /// A popup window whose content is its ContentControlTemplate over its ViewModel. A popup
    /// model (OkWindowModel, OkCancelWindowModel) is such a window: it fills its view model, then
    /// CreateWindow makes it ready to show and returns it.
    /// </summary>
    public class EvritraPopupWindow : Window
    {
        private readonly double contentWidth = double.NaN;
        private readonly double contentHeight = double.NaN;

        public EvritraPopupWindow(double contentWidth, double contentHeight)
        {
            this.contentWidth = contentWidth;
            this.contentHeight = contentHeight;
        }

        public EvritraPopupWindow(ViewModelBase viewModel, ControlTemplate contentControlTemplate)
        {
            ViewModel = viewModel;
            ContentControlTemplate = contentControlTemplate;
        }

        public ViewModelBase ViewModel { get; set; }

        public ControlTemplate ContentControlTemplate { get; set; }

        /// <summary>
        /// The window that CreateWindow made last.
        /// </summary>
        public EvritraPopupWindow CustomWindow { get; set; }

        /// <summary>
        /// The model this window was made from: the window itself.
        /// </summary>
        public EvritraPopupWindow WindowModel
        {
            get { return this; }
        }

        public T GetViewModel<T>() where T : ViewModelBase
        {
            return ViewModel as T;
        }

        /// <summary>
        /// Lays out the window: no frame, sized to its template, closed when its view model asks.
        /// </summary>
        public EvritraPopupWindow CreateWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            DataContext = ViewModel;
            Content = new ContentControl { Template = ContentControlTemplate, Width = contentWidth, Height = contentHeight, DataContext = ViewModel };
            OKViewModel closing = ViewModel as OKViewModel;
            if (closing != null)
            {
                closing.RequestClose += (sender, e) => Close();
            }
            CustomWindow = this;
            return this;
        }
    }
}
