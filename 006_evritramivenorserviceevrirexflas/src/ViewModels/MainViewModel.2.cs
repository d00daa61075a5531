using GoogleAnalytics;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.evrirex.flash.Controls;
using evritra.mivenor.service.evrirex.rescue.ViewModels;
using evritra.mivenor.service.evrirex.rescue;
using evritra.mivenor.service.evrirex.vibeflash;
using evritra.themes.generic.Command;
using System;
using System.Windows;

namespace evritra.mivenor.service.evrirex.flash.ViewModels
{
    /// <summary>
    /// Holds whichever screen is showing: the fork screen, the update view or the rescue view. Each
    /// view is built once and then reused.
    /// </summary>
    public class MainViewModel : RescueViewModelBase
    {
        private Object _currentContent;

        public MainViewModel(DeviceInfoModel deviceInfo)
        {
            FlashContext.SingleInstance.FrameCallback =
                new Action<string, object>(FrameCallbackHandler);
            // CurrentContent is always null here, so a connected device (non-null deviceInfo)
            // opens the update view directly, and otherwise the fork screen is shown.
            if (null == CurrentContent && null != deviceInfo)
            {
                ShowVibeFlash(deviceInfo);
            }
            else
            {
                ShowDefaultView();
            }
            FlashContext.SingleInstance.DeviceManager.DeviceStatusChanged +=
                DeviceManager_DeviceStatusChanged;
        }

        private void DeviceManager_DeviceStatusChanged(object sender, DeviceEventHandlerArgs e)
        {
            // Switches only from the fork screen, so an update or rescue view already on screen is
            // not replaced. Status events may be raised off the UI thread.
            if (e.CurrentStatus == DeviceStatus.OTA && CurrentContent == FlashForkView)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)
                    (() =>
                    {
                        ShowVibeFlash(FlashContext.SingleInstance.DeviceManager.GetConnectDevcieInfo());
                    }));
            }
        }

        public Object CurrentContent
        {
            get { return _currentContent; }
            set
            {
                // Assigning the same reference raises no change notification.
                if (_currentContent == value)
                {
                    return;
                }
                _currentContent = value;
                this.OnPropertyChanged(nameof(CurrentContent));
            }
        }
        private FlashForkViewModel FlashForkViewModel { get; set; }
        private FlashForkView FlashForkView { get; set; }
        private FrameworkElement VibeFlashView { get; set; }
        private FrameworkElement RescueFlashView { get; set; }

        public void FrameCallbackHandler(string tag, Object obj)
        {
            // obj must expose Method and Parameter members, or the dynamic access throws at run
            // time.
            dynamic command = obj;
            string type = command.Method;
            string param = command.Parameter;

            this.ChangeView(param);
        }

        private void ChangeView(string viewName)
        {
            switch (viewName)
            {
                case "VibFlash":
                    ShowVibeFlash(FlashContext.SingleInstance.DeviceManager.GetConnectDevcieInfo());
                    break;
                case "RescueFlash":
                    ShowRescueFlash();
                    break;
                default:
                    ShowDefaultView();
                    break;
            }
        }

        private void ShowVibeFlash(DeviceInfoModel deviceInfo)
        {
            // The update view keeps the deviceInfo from its first creation. Later calls reuse it
            // and ignore the new argument.
            if (null == VibeFlashView)
            {
                VibeFlashView =
                    new evritra.mivenor.service.evrirex.vibeflash.Plugin(
                            FlashContext.SingleInstance, deviceInfo, Plugin.Tracker)
                        .CreateControl();
            }

            this.SetPluginScreen(Plugin.OtaFlashScreenName);
            CurrentContent = VibeFlashView;
        }
        private void ShowRescueFlash()
        {
            if (null == RescueFlashView)
            {
                RescueFlashView =
                    new evritra.mivenor.service.evrirex.rescue.Plugin(
                        FlashContext.SingleInstance, Plugin.Tracker).CreateControl();
            }
            this.SetPluginScreen(Plugin.RescueScreenName);
            CurrentContent = RescueFlashView;
        }
        private void ShowDefaultView()
        {
            if (null == FlashForkView)
            {
                FlashForkView = new FlashForkView()
                {
                    DataContext = new FlashForkViewModel(this.FrameCallbackHandler)
                };
            }
            CurrentContent = FlashForkView;
        }
        /// <summary>
        /// The screen name stays on the tracker, so later event hits are reported under this
        /// screen.
        /// </summary>
        private void SetPluginScreen(String screenName)
        {
            Plugin.Tracker.ScreenName = screenName;
            Plugin.Tracker.Send(HitBuilder.CreateScreenView().Build());
        }
    }
}
