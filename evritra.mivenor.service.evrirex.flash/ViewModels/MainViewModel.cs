/*
 * Keeps one content slot that switches among a flash-type chooser, an over-the-air flash plugin
 * view and a rescue plugin view. Switches come from the chooser's callback through
 * FrameCallbackHandler and ChangeView, from device-online events on the shared FlashContext device
 * manager, and, in the parameterless constructor, from a one-off background check for a connected
 * device. Each view is built on first use and reused after that. Every show method ends by
 * assigning CurrentContent, which raises the change notification the bound UI follows.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.themes.generic.ViewModels;
using evritra.mivenor.service.common.log;
using evritra.themes.generic;
using evritra.mivenor.service.evrirex.flash.Controls;
using evritra.mivenor.service.evrirex.rescue.ViewModels;
using evritra.mivenor.service.evrirex.rescue;
using evritra.mivenor.service.evrirex.hostproxy;

namespace evritra.mivenor.service.evrirex.flash.ViewModels
{
    public partial class MainViewModel : RescueViewModelBase
    {
        #region ###Property
        /// <summary>
        /// Starts null, so the first show call always raises a change.
        /// </summary>
        private object _currentContent;
        #endregion

        #region constructor
        public MainViewModel()
        {

            // Plain assignment, so frames sent through the shared context reach this instance, and
            // a view model constructed later replaces it.
            FlashContext.SingleInstance.FrameCallback = FrameCallbackHandler;

            //handle device status change
            FlashContext.SingleInstance.DeviceManager.DeviceStatusChanged += DeviceManager_DeviceStatusChanged;

            ShowDefaultView();

            // The device lookup runs off the calling thread, and HandleDeviceConnection applies
            // its result on the host dispatcher.
            Task.Factory.StartNew(() =>
            {
                HandleDeviceConnection();
            });

        }

        public MainViewModel(DeviceInfoModel deviceInfo)
        {
            FlashContext.SingleInstance.FrameCallback =
                new Action<string, object>(FrameCallbackHandler);
            // CurrentContent is still null here, so a supplied device opens the over-the-air view
            // at once, and a null device falls back to the chooser.
            if (null == CurrentContent && null != deviceInfo)
            {
                ShowVibeFlash(deviceInfo);
            }
            else
            {
                ShowDefaultView();
            }
            // Subscribed after the first view is chosen, but the handler acts only while the
            // chooser is showing.
            FlashContext.SingleInstance.DeviceManager.DeviceStatusChanged +=
                DeviceManager_DeviceStatusChanged;
        }

        private void HandleDeviceConnection()
        {
            // Runs on the background thread; null means no device is connected.
            var device = FlashContext.SingleInstance.DeviceManager.GetConnectDeviceInfo();
            HostProxy.SingleInstance.CurrentDispatcher.Invoke(new Action(() =>
            {
                // Jumps to the over-the-air view only if the chooser is still current and a device
                // is connected; otherwise the chooser stays, and a view opened meanwhile is kept.
                if (this.CurrentContent == this.FlashForkView && device != null)
                {
                    ShowVibeFlash(device);
                }
                else if (this.CurrentContent == this.FlashForkView)
                {
                    ShowDefaultView();
                }
            }));
        }

        void DeviceManager_DeviceStatusChanged(object sender, DeviceEventHandlerArgs e)
        {
            // Only the online transition matters; any other status leaves the current view as it
            // is.
            if (e.CurrentStatus == DeviceStatus.WM_DEVICE_ONLINE)
            {
                if (this.CurrentContent == this.FlashForkView)
                {
                    // The check runs on the event's thread, but the switch is queued to the UI
                    // dispatcher, and the device info is read when the queued action runs.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowVibeFlash(FlashContext.SingleInstance.DeviceManager.GetConnectDeviceInfo());
                    }));
                }
            }
        }
        #endregion

        #region #property
        public object CurrentContent
        {
            get
            {
                return _currentContent;
            }
            set
            {
                // Reference comparison, so assigning the view already shown raises no
                // notification.
                if (_currentContent == value)
                {
                    return;
                }
                _currentContent = value;
                this.OnPropertyChanged("CurrentContent");
            }
        }

        private FlashForkViewModel FlashForkViewModel
        {
            get;
            set;
        }

        private FlashForkView FlashForkView
        {
            get;
            set;
        }

        private FrameworkElement VibeFlashView
        {
            get;
            set;
        }

        private FrameworkElement RescueFlashView
        {
            get;
            set;
        }
        #endregion


        #region ###FrameHandler

        /// <summary>
        /// The payload is read dynamically, so a payload without a Parameter member fails at run
        /// time; only Parameter chooses the view.
        /// </summary>
        public void FrameCallbackHandler(string tag,object obj)
        {
            dynamic d = obj;
            string methodStr = d.Method;
            string parameter = d.Parameter;
            ChangeView(parameter);
        }

        private void ChangeView(string viewName)
        {
            // Names are matched exactly: "RescueFlash" opens the rescue view, while "rescueflash",
            // null or any other value returns to the chooser.
            switch (viewName)
            {
                case "VibFlash":
                    ShowVibeFlash(FlashContext.SingleInstance.DeviceManager.GetConnectDeviceInfo());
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
            // Built once, so deviceInfo matters only on the first call, and later calls show the
            // same control even for another device.
            if (this.VibeFlashView == null)
            {
                var plugin = new evritra.mivenor.service.evrirex.vibeflash.Plugin(FlashContext.SingleInstance, deviceInfo, Plugin.Tracker);
                plugin.Init(FlashContext.SingleInstance.Host);
                this.VibeFlashView = plugin.CreateControl();
            }

            //set google tracker
            SetPluginScreen(Plugin.OtaFlashScreenName);

            this.CurrentContent = this.VibeFlashView;
        }

        private void ShowRescueFlash()
        {
            // Unlike the over-the-air view, this view's data is reloaded each time it is shown,
            // not only when it is created.
            if (this.RescueFlashView == null)
            {

                var plugin = new evritra.mivenor.service.evrirex.rescue.Plugin(FlashContext.SingleInstance, Plugin.Tracker);
                plugin.Init(FlashContext.SingleInstance.Host);
                this.RescueFlashView = plugin.CreateControl();
            }

            (this.RescueFlashView.DataContext as evritra.mivenor.service.evrirex.rescue.ViewModels.MainViewModel).RescueDataContext.LoadData();

            //set google tracker
            SetPluginScreen(Plugin.RescueScreenName);
            this.CurrentContent = this.RescueFlashView;

        }

        private void ShowDefaultView()
        {
            if (this.FlashForkView == null)
            {
                // The chooser's view model receives FrameCallbackHandler, so a choice made there
                // comes back through ChangeView.
                this.FlashForkView = new FlashForkView()
                {
                    DataContext = new FlashForkViewModel(FrameCallbackHandler)
                };
            }
            this.CurrentContent = this.FlashForkView;
        }

        private void SetPluginScreen(string screenName)
        {
            // The screen name is set on the shared tracker before the screen-view hit is built and
            // sent, so the hit is recorded under that screen.
            Plugin.Tracker.ScreenName = screenName;
            Plugin.Tracker.Send(GoogleAnalytics.HitBuilder.CreateScreenView().Build());
        }
        #endregion ###FrameHandler
    }

}
