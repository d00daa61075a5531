using System.Windows;
using System.Windows.Media;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.framework.smartdevice;
using evritra.themes.generic.Component;
using evritra.themes.generic.Controls;
using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.rescue.Business.Message
{
    public delegate object OnNotify(string tag, params object[] data);

    /// <summary>
    /// The Rescue plug-in's message box: the Update plug-in's one, which also hands a recipe's
    /// notices to the rescue screen through OnNotifyEvent and collects the messages it is asked
    /// to collect into the MessageQueue.
    /// </summary>
    public class Messagebox : UpgradeMessagebox, IMessageBox
    {
        private static readonly Messagebox instance = new Messagebox();

        public static new Messagebox Instance
        {
            get { return instance; }
        }

        public event OnNotify OnNotifyEvent;

        /// <summary>
        /// The rescue screen's answer; null when no screen listens.
        /// </summary>
        public new object Notify(string tag, params object[] data)
        {
            OnNotify handler = OnNotifyEvent;
            return handler == null ? null : handler(tag, data);
        }

        public new int MessageBox(string title, string content, ButtonStyle ButtonType, string[] buttonContent, string image, bool collect = false)
        {
            if (collect)
            {
                MessageQueue.Instance.Enqueue(new OKCancelViewModel { Title = title, Content = content });
                return 1;
            }
            return base.MessageBox(title, content, ButtonType, buttonContent, image, collect);
        }

        /// <summary>
        /// As above, with an image already made; 1 when the first button was chosen, else 0.
        /// </summary>
        public int MessageBox(string title, string content, ButtonStyle ButtonType, string[] buttonContent, ImageSource image)
        {
            int res = 1;
            FlashContext.SingleInstance.CurrentDispatcher.Invoke(() =>
            {
                string left = buttonContent.Length > 0 ? buttonContent[0] : string.Empty;
                string right = ButtonType == ButtonStyle.Two && buttonContent.Length > 1 ? buttonContent[1] : string.Empty;
                EvritraPopupWindow win = new DeviceOperationWindowModel().InitializeManualOKWindow(ButtonType).CreateWindow(FlashContext.SingleInstance.HostMainWindowHandle, title, content, right, left, image);
                HostProxy.SingleInstance.HostMaskLayerWrapper.New(win, true, false, WindowStartupLocation.CenterOwner, HostMaskLayerWrapper.CloseMaskOperation.OperationAutomatic)
                    .ProcessWithMask(() => win.ShowDialog());
                if (!win.WindowModel.GetViewModel<OKCancelViewModel>().IsOKResult)
                {
                    res = 0;
                }
            });
            return res;
        }

        public int MessageBoxOneButton(string title, string content, string buttonContent, string image = null)
        {
            return MessageBox(title, content, ButtonStyle.One, new string[] { buttonContent }, image);
        }
    }
}
