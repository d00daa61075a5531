/*
 * Builds and shows a single-button popup on top of EvritraPopupWindow. Both public methods cast
 * ViewModel to OKViewModel, write the title, content, OK text and icon into it, and call the
 * inherited CreateWindow. One returns the window unshown with its native owner set, and the other
 * hands it to DialogWindowHelper.
 */
using evritra.mivenor.service.common.utilities;
using evritra.themes.generic.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace evritra.themes.generic.Controls
{
    public class OkWindowModel : EvritraPopupWindow
    {
        public OkWindowModel() : this(double.NaN, double.NaN)
        {
        }

        /// <summary>
        /// Same setup as OkCancelWindow, but with the "defaultOKWindowTemplate" resource.
        /// </summary>
        public OkWindowModel(double contentWidth, double contentHeight) : base(contentWidth, contentHeight)
        {
            var viewModel = GetDefaultOKViewModel();
            ViewModel = viewModel;
            ContentControlTemplate = GetDefaultOKTemplate();
        }

        /// <summary>
        /// The supplied view model and template are used as given, skipping the default builders.
        /// </summary>
        public OkWindowModel(OKViewModel viewModel, ControlTemplate contentControlTemplate) : base(viewModel, contentControlTemplate)
        {

        }

        private OKViewModel GetDefaultOKViewModel()
        {
            return OKViewModel.DefaultValues();
        }
        private ControlTemplate GetDefaultOKTemplate()
        {
            return ResManager.ComponentResources.SingleInstance.GetResource("defaultOKWindowTemplate") as ControlTemplate;
        }

        /// <summary>
        /// Fills the view model and makes the window, owned by the window of ownerHandler. With
        /// forceEnable the owner is enabled again when the window closes, as ShowDialog does.
        /// </summary>
        public EvritraPopupWindow CreateWindow(System.IntPtr ownerHandler, string title, string content, string okButtonText, ImageSource image, bool forceEnable)
        {
            var vm = this.ViewModel as OKViewModel;
            vm.Title = title;
            vm.Content = content;
            vm.OKButtonText = okButtonText;
            vm.ContentIconImageSource = image;

            var win = CreateWindow();
            // The owner is set by native handle, so it may be a window WPF does not manage.
            new WindowInteropHelper(win).Owner = ownerHandler;
            if (forceEnable)
            {
                // The lambda captures ownerHandler, so the handler re-enables that same handle
                // when this window closes.
                win.Closed += (sender, e) => DialogWindowHelper.EnableWindow(ownerHandler, true);
            }
            return win;
        }

        public bool ShowDialog(System.IntPtr ownerHandler, string title, string content, string okButtonText, ImageSource image, bool forceEnable = true)
        {
            var vm = this.ViewModel as OKViewModel;
            vm.Title = title;
            vm.Content = content;
            vm.OKButtonText = okButtonText;
            vm.ContentIconImageSource = image;

            var win = CreateWindow();

            DialogWindowHelper.ShowDialog(win, ownerHandler, forceEnable);
            // Returns true however the window was closed; a one-button dialog has no negative
            // outcome to report.
            return true;
        }
    }
}
