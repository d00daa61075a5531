/*
 * Builds and shows a two-button popup on top of EvritraPopupWindow. Every entry point casts
 * ViewModel to OKCancelViewModel, writes the title, content, button texts and icon into it, and
 * calls the inherited CreateWindow. The window is then shown modally, shown modelessly or returned
 * unshown. One view model object serves every call on an instance, so a later call overwrites the
 * texts of an earlier one, and the outcome is read from its IsOKResult rather than from the
 * window.
 */
using evritra.mivenor.service.common.utilities;
using evritra.themes.generic.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace evritra.themes.generic.Controls
{
    public class OkCancelWindowModel : EvritraPopupWindow
    {
        public OkCancelWindowModel() : this(double.NaN, double.NaN)
        {
        }

        public OkCancelWindowModel(double contentWidth, double contentHeight) : base(contentWidth, contentHeight)
        {
            // GetDefaultViewModel is virtual and is called from this constructor, so in a subclass
            // the override runs before that subclass's own constructor body.
            var viewModel = GetDefaultViewModel();
            ViewModel = viewModel;
            // The as cast leaves ContentControlTemplate null if the resource found under that key
            // is not a ControlTemplate.
            ContentControlTemplate = GetDefaultOKCancelTemplate();
        }
        /// <summary>
        /// Uses the supplied view model and template as given; neither default builder is called.
        /// </summary>
        public OkCancelWindowModel(OKCancelViewModel viewModel, ControlTemplate contentControlTemplate)
            : base(viewModel, contentControlTemplate)
        {

        }



        protected virtual ViewModelBase GetDefaultViewModel()
        {
            return OKCancelViewModel.DefaultValues();
        }
        private ControlTemplate GetDefaultOKCancelTemplate()
        {
            return ResManager.ComponentResources.SingleInstance.GetResource("defaultOKCancelWindowTemplate") as ControlTemplate;
        }

        /// <summary>
        /// contentKey is a resource key, not text: FindResource throws if the key is not found, and
        /// a non-string resource yields null content.
        /// </summary>
        /// <summary>
        /// Fills the view model and makes the window; vm is the view model it shows.
        /// </summary>
        public EvritraPopupWindow CreateWindow(string title, string content, string cancelButtonText, string okButtonText, ImageSource image, out OKCancelViewModel vm)
        {
            // vm is the very object held in ViewModel, so the caller can read IsOKResult from it
            // after the window closes; if ViewModel is not an OKCancelViewModel, vm is null and
            // the next line throws.
            vm = this.ViewModel as OKCancelViewModel;
            vm.Title = title;
            vm.Content = content;
            vm.CancelButtonText = cancelButtonText;
            vm.OKButtonText = okButtonText;
            vm.ContentIconImageSource = image;

            return CreateWindow();
        }

        /// <summary>
        /// As above, with the window owned by the window of ownerHandler.
        /// </summary>
        public EvritraPopupWindow CreateWindow(IntPtr ownerHandler, string title, string content, string cancelButtonText, string okButtonText, ImageSource image)
        {
            OKCancelViewModel vm;
            var win = CreateWindow(title, content, cancelButtonText, okButtonText, image, out vm);
            // Sets the owner by native handle, so a window known only by its handle, not a WPF
            // Window, can own the popup.
            new WindowInteropHelper(win).Owner = ownerHandler;
            return win;
        }

        public bool ShowConfirmDialog(string contentKey)
        {

            var vm = this.ViewModel as OKCancelViewModel;
            // The title and the Yes and No captions come from fixed resource keys, which must also
            // resolve or FindResource throws.
            vm.Title = this.FindResource("MessageBox_Info_Text") as string;
            vm.Content = this.FindResource(contentKey) as string;
            vm.OKButtonText = this.FindResource("MessageBox_Yes_BtnText") as string;
            vm.CancelButtonText = this.FindResource("MessageBox_No_BtnText") as string;

            var win = CreateWindow();
            // An owner already set by CreateWindow is kept; otherwise the application's main
            // window becomes the owner.
            if (win.Owner == null)
            {
                win.Owner = Application.Current.MainWindow;
            }
            win.ShowDialog();
            // IsOKResult is read only after ShowDialog has returned, that is after the window has
            // closed.
            return vm.IsOKResult;
        }
        public bool ShowDialog(string title, string content, string cancelButtonText, string okButtonText, ImageSource image)
        {
            var vm = this.ViewModel as OKCancelViewModel;
            vm.Title = title;
            vm.Content = content;
            vm.CancelButtonText = cancelButtonText;
            vm.OKButtonText = okButtonText;
            vm.ContentIconImageSource = image;

            var win = CreateWindow();
            if (win.Owner == null)
            {
                win.Owner = Application.Current.MainWindow;
            }
            win.ShowDialog();
            return vm.IsOKResult;
        }

        public bool ShowDialog(System.IntPtr ownerHandler, string title, string content, string cancelButtonText, string okButtonText, ImageSource image,bool forceEnable = true)
        {
            var vm = this.ViewModel as OKCancelViewModel;
            vm.Title = title;
            vm.Content = content;
            vm.CancelButtonText = cancelButtonText;
            vm.OKButtonText = okButtonText;
            vm.ContentIconImageSource = image;

            // The window is kept in CustomWindow and handed to DialogWindowHelper with the native
            // owner handle and forceEnable.
            CustomWindow = CreateWindow();
            DialogWindowHelper.ShowDialog(this.CustomWindow, ownerHandler, forceEnable);
            return vm.IsOKResult;
        }

        public EvritraPopupWindow Show(string title, string content, string cancelButtonText, string okButtonText, ImageSource image)
        {
            var vm = this.ViewModel as OKCancelViewModel;
            vm.Title = title;
            vm.Content = content;
            vm.CancelButtonText = cancelButtonText;
            vm.OKButtonText = okButtonText;
            vm.ContentIconImageSource = image;

            var win = CreateWindow();
            // Show returns at once, so the caller gets the live window and must read the outcome
            // from ViewModel after the window closes.
            win.ShowInTaskbar = false;
            win.Show();
            return win;
        }

        public EvritraPopupWindow Show(string title, string content, string cancelButtonText, string okButtonText, ImageSource image, ref OKCancelViewModel vm)
        {
            // Whatever vm the caller passed in is replaced by this instance's view model, giving
            // the caller a handle on IsOKResult for the modeless window.
            vm = this.ViewModel as OKCancelViewModel;
            vm.Title = title;
            vm.Content = content;
            vm.CancelButtonText = cancelButtonText;
            vm.OKButtonText = okButtonText;
            vm.ContentIconImageSource = image;

            var win = CreateWindow();
            win.ShowInTaskbar = false;
            win.Show();
            return win;
        }

        public void ShowDialog(System.IntPtr ownerHandler, string title, string content, string cancelButtonText, string okButtonText, ImageSource image, ref OKCancelViewModel vm, ref EvritraPopupWindow win)
        {
            vm = this.ViewModel as OKCancelViewModel;
            vm.Title = title;
            vm.Content = content;
            vm.CancelButtonText = cancelButtonText;
            vm.OKButtonText = okButtonText;
            vm.ContentIconImageSource = image;

            // Both ref outputs are assigned before the window is shown, and forceEnable is fixed
            // to true here, unlike the other handle-based ShowDialog.
            win = this.CustomWindow = CreateWindow();
            this.CustomWindow.ShowInTaskbar = false;
            DialogWindowHelper.ShowDialog(this.CustomWindow, ownerHandler, true);
        }

    }
}
