/*
 * Configures an OK/Cancel popup window model through chained initializers that each return the
 * same instance, so a caller can pick a style and then create the window. InitializeAutoOKWindow
 * replaces the view model with fixed fonts and grey colours. The InitializeManualOKWindow variants
 * choose a control template from the shared or vibe-flash resource dictionaries, and the
 * close-button layouts also swap the cancel button's background for close-icon images. These
 * changes act on this instance, so they must run before the window is created from it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using evritra.mivenor.service.framework.smartdevice;
using evritra.themes.generic;
using evritra.themes.generic.Controls;
using evritra.themes.generic.ResManager;
using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    public class DeviceOperationWindowModel : OkCancelWindowModel
    {
        protected override ViewModelBase GetDefaultViewModel()
        {
            return OKCancelViewModel.DefaultValues();
        }
        /// <summary>
        /// Builds a fresh OKCancelViewModel rather than editing the current one, so any styling
        /// applied earlier to the old view model is discarded.
        /// </summary>
        public DeviceOperationWindowModel InitializeAutoOKWindow()
        {
            OKCancelViewModel okCancelViewModel = new OKCancelViewModel();

            ////默认模式，不显示图标
            okCancelViewModel.TitleIconImageSource = null;

            okCancelViewModel.TitleFontSize = (double)20;
            okCancelViewModel.TitleForeground = new SolidColorBrush(Color.FromRgb(143, 143, 143));

            okCancelViewModel.ContentFontSize = (double)15;
            okCancelViewModel.ContentForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#777776"));

            okCancelViewModel.CancelButtonBackground = new SolidColorBrush(Color.FromRgb(229, 229, 229));
            okCancelViewModel.CancelButtonForeground = new SolidColorBrush(Color.FromRgb(143, 143, 143));
            okCancelViewModel.CancelButtonTextFontSize = (double)25;
            this.ViewModel = okCancelViewModel;

            return this;
        }
        public DeviceOperationWindowModel InitializeManualOKWindow(ButtonStyle buttonStyle)
        {
            // The OK-only template is the fallback, and a ButtonStyle outside the three handled
            // cases keeps it.
            ControlTemplate contentControlTemplate = ComponentResources.SingleInstance.GetResource("defaultOKWindowTemplate") as ControlTemplate;
            switch (buttonStyle)
            {
                case ButtonStyle.ZERO:
                    contentControlTemplate = VibeFlashComponentResources.SingleInstance.GetResource("defaultDeviceOperationAutoOKWindowTemplate1") as ControlTemplate;
                    // Edits the existing view model in place; if ViewModel is not an
                    // OKCancelViewModel, this cast yields null and the next assignment throws
                    // NullReferenceException.
                    OKCancelViewModel viewModel = this.ViewModel as OKCancelViewModel;
                    viewModel.CancelButtonBackground = new ImageBrush
                    {
                        ImageSource = ComponentResources.SingleInstance.GetResource("drawingImage_close_normal") as ImageSource
                    };
                    viewModel.CancelButtonMouseOverBackground = new ImageBrush
                    {
                        ImageSource = ComponentResources.SingleInstance.GetResource("drawingImage_close_mouseover") as ImageSource
                    };
                    break;
                case ButtonStyle.One:
                    contentControlTemplate = ComponentResources.SingleInstance.GetResource("defaultOKWindowTemplate") as ControlTemplate;
                    break;
                case ButtonStyle.Two:
                    contentControlTemplate = ComponentResources.SingleInstance.GetResource("defaultOKCancelWindowTemplate") as ControlTemplate;
                    break;
                default:
                    break;
            }
            // The template is assigned after the switch, so each case only has to pick one.
            base.ContentControlTemplate = contentControlTemplate;
            
            return this;
        }
        //增加固件升级需求： 取消按钮只存在“×”，不显示“取消”文字
        public DeviceOperationWindowModel InitializeManualOKWindow()
        {
            // Gives the same close-icon cancel button as the ZERO case but uses the extended
            // template, with the same requirement that ViewModel already be an OKCancelViewModel.
            ControlTemplate contentControlTemplate =
                VibeFlashComponentResources.SingleInstance.GetResource("defaultDeviceOperationAutoOKWindowTemplateEx") as ControlTemplate;
            OKCancelViewModel viewModel = this.ViewModel as OKCancelViewModel;
            viewModel.CancelButtonBackground = new ImageBrush
            {
                ImageSource = ComponentResources.SingleInstance.GetResource("drawingImage_close_normal") as ImageSource
            };
            viewModel.CancelButtonMouseOverBackground = new ImageBrush
            {
                ImageSource = ComponentResources.SingleInstance.GetResource("drawingImage_close_mouseover") as ImageSource
            };
            base.ContentControlTemplate = contentControlTemplate;

            return this;
        }

        public DeviceOperationWindowModel InitializeManualOKWindowEx()
        {
            // Only the template changes here; the view model and its colours are left as they are.
            ControlTemplate contentControlTemplate = ComponentResources.SingleInstance.GetResource("defaultOKWindowTemplateEx") as ControlTemplate;
            base.ContentControlTemplate = contentControlTemplate;

            return this;
        }
    }
}
