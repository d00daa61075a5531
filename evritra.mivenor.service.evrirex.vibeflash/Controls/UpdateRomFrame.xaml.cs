using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.evrirex.vibeflash.Adb;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.evrirex.vibeflash.ControlsController;
using evritra.mivenor.service.evrirex.vibeflash.Device;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace evritra.mivenor.service.evrirex.vibeflash.Controls
{
    public partial class UpdateRomFrame : UserControl, IMessageHandler
    {
        private long deviceInLineStatusLocker = 0;
        private DispatcherTimer TimerSetDownloadValue;
        DeviceInfo CurrentDevice { get { return ApplicationClass.Instance.FlashOperateCommand.CurrentDevice; } }

        private string adbPath = string.Empty;
        private DeviceInfoModel mInitDeviceInfoModel = null;

        volatile DeviceStatus m_currentDeviceStatus = DeviceStatus.WM_DEVICE_OFFLINE;

        FlashWorkflowRunner m_flashRunner = null;

        public UpdateRomFrame(string adbPath, DeviceInfoModel _connectDeviceInfo)
        {
            InitializeComponent();
            this.mInitDeviceInfoModel = _connectDeviceInfo;
            this.adbPath = adbPath;
            InitializeResource();
            deviceNewVersion.FlashFinished += DeviceNewVersion_FlashFinished;
            InitializeUsbWater();
            this.Loaded += UpdateRomFrame_Loaded;
        }

        private void InitializeResource()
        {
            TimerSetDownloadValue = new DispatcherTimer();
            TimerSetDownloadValue.Interval = TimeSpan.FromSeconds(1);
            LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.InitializeResource: AvatarStart");

            string sPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins\\8ab04aa975e34f1ca4f9dc3a81374e2c", "reaper_x86_Release_MultiByte.dll");
#if ReleaseLog || Debug
            sPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins\\8ab04aa975e34f1ca4f9dc3a81374e2c", "reaper_x86_Debug_MultiByte.dll");
#endif
            char[] logFolder = StaticHelper.GetPath("log").ToArray();
            char[] baseFolder = AppDomain.CurrentDomain.BaseDirectory.ToArray();
            char[] configFile = "reaper.cfg".ToArray();
            IntPtr hwd = User32API.GetCurrentWindowHandle();
            Avatar.Instance.InitializeAvatarEx(hwd, sPath, logFolder, configFile, baseFolder);
            SetUItoViewSource();
            deviceNewVersion.FlashClick += deviceNewVersion_FlashClick;
        }

        private void deviceNewVersion_FlashClick(object sender, EventArgs e)
        {
            System.Threading.ThreadPool.QueueUserWorkItem((a) =>
            {
                m_flashRunner = new FlashWorkflowRunner();
                if (m_flashRunner.Load(ApplicationClass.Instance.FlashOperateCommand.CurrentDevice))
                {
                    m_flashRunner.AddHandler(this);
                    m_flashRunner.AddHandler(deviceNewVersion);
                    m_flashRunner.Run();
                    evritra.mivenor.service.evrirex.vibeflash.common.StaticHelper.IsExecuteWork = true;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        deviceNewVersion.SetToFlashingFailed();
                    }));
                }

            });
        }

        private void SetUItoViewSource()
        {
            ManagerUIClass.Instance.ViewsSource.Clear();
            foreach (UIElement item in this.MainGrid.Children)
            {
                if (item is IViewBase)
                {
                    IViewBase view = item as IViewBase;
                    ManagerUIClass.Instance.ViewsSource.Add(view.StrViewId, view);
                }
            }
        }

        #region Init
        void InitializeUsbWater()
        {
            AdbCmdRunner.RunPath = adbPath;
            VibeFlashContext.SingleInstance.DeviceManager.DeviceStatusChanged += DeviceManager_DeviceStatusChanged;

        }

        void DeviceManager_DeviceStatusChanged(object sender, evritra.mivenor.service.framework.services.Device.DeviceEventHandlerArgs e)
        {
            DeviceStatusChanged(e);
        }

        void DeviceStatusChanged(DeviceEventHandlerArgs e)
        {
            LogHelper.LogInstance.Info("Device status changed:" + e.CurrentStatus);
            m_currentDeviceStatus = e.CurrentStatus;
            evritra.mivenor.service.common.log.LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.DeviceStatusChanged: e.status: " + e.CurrentStatus.ToString());
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.CurrentStatus)
                {
                    case DeviceStatus.WM_DEVICE_ONLINE:
                        OnLineStatusHandler(e);
                        break;
                    case DeviceStatus.WM_DEVICE_OFFLINE:
                    case DeviceStatus.WM_DEVICE_UPDATE_MODE_ADB_OFFLINE:
                    case DeviceStatus.WM_DEVICE_UPDATE_MODE_FBOOT_OFFLINE:
                        OffLineStatusHandler(e);
                        break;
                    case DeviceStatus.WM_DEVICE_UPDATE_MODE_EDL_OFFLINE:
                    case DeviceStatus.WM_DEVICE_UPDATE_MODE_EDL_CONNECT:
                    case DeviceStatus.WM_DEVICE_UPDATE_MODE_ADB_CONNECT:
                    case DeviceStatus.WM_DEVICE_UPDATE_MODE_FBOOT_CONNECT:
                    case DeviceStatus.WM_DEVICE_UPDATE_MODE_FBOOT_DAMAGED:
                    default:
                        break;
                }
            }));
        }

        private void OffLineStatusHandler(DeviceEventHandlerArgs e)
        {
            LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.DeviceStatusChanged: DeviceStatus WM_DEVICE_OFFLINE ");
            if (ApplicationClass.Flashing)
            {
                FlashWorkflowRunner runner = m_flashRunner;
                if (runner != null && runner.CanCancel)
                {
                    Task.Factory.StartNew(() =>
                    {
                        runner.Cancel();
                    });
                }
            }
            else
            {
                LogHelper.LogInstance.Debug("switch waitting connect view");
                deviceNewVersion.SetDevicePropertyToEmpty();
                deviceNewVersion.SetToNoStart();
                StaticHelper.IsExecuteWork = false;
                TimerSetDownloadValue.Stop();
                deviceNewVersion.IconImageSource = null;
                ManagerUIClass.Instance.DisplayView = "553E87B6-A496-45D7-B878-170918C9565A";
            }
        }

        private void OnLineStatusHandler(DeviceEventHandlerArgs e)
        {
            if (e.CurrentDevice == null) return;

            LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.DeviceStatusChanged: DeviceStatus WM_DEVICE_ONLINE ");
            if (Interlocked.Read(ref deviceInLineStatusLocker) != 0)
            {
                return;
            }
            ManagerUIClass.Instance.DisplayView = "E1546CE7-4F79-4ACA-BAF4-FC34137A442E";
            Interlocked.Exchange(ref deviceInLineStatusLocker, 1);
            var deviceObject = e.CurrentDevice.AndroidDevice;
            if (deviceObject != null)
            {
                try
                {
                    ApplicationClass.Instance.FlashOperateCommand.Load(deviceObject);
                    deviceNewVersion.SetDeviceProperty(deviceObject);
                    deviceNewVersion.CheckRowNewVersion();
                }
                catch (Exception ee)
                {
                    LogHelper.LogInstance.Error("Call OnLineStatusHandler(DeviceEventHandlerArgs e) throw exception:" + ee.ToString());
                }
            }
            Interlocked.Exchange(ref deviceInLineStatusLocker, 0);
        }

        #endregion

        private void UpdateRomFrame_Loaded(object sender, RoutedEventArgs e)
        {
            if (mInitDeviceInfoModel != null)
            {
                if (mInitDeviceInfoModel.Status == DeviceStatus.WM_DEVICE_ONLINE)
                {
                    OnLineStatusHandler(new DeviceEventHandlerArgs(FlashContext.SingleInstance.DeviceManager.CurrentDevice, DeviceStatus.WM_DEVICE_OFFLINE, this.mInitDeviceInfoModel.Status));
                }
            }
            mInitDeviceInfoModel = null;
        }

        private void DeviceNewVersion_FlashFinished(object sender, EventArgs e)
        {
            if (m_flashRunner != null)
            {
                m_flashRunner.Dispose();
                m_flashRunner = null;
            }
            VibeFlashContext.SingleInstance.DeviceManager.FireDeviceStatusChanged();            
        }

        void CurrentDevice_OnBusinessStatusChanged(object sender, BusinessStatusChangedEventArgs e)
        {
            evritra.mivenor.service.common.log.LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: e.status: " + e.Status.ToString());
            this.Dispatcher.Invoke(new Action(() =>
            {
                switch (e.Status)
                {
                    case BusinessStatus.HAVE_NOT_UPDATE:
                        evritra.mivenor.service.common.log.LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: UIChanging-  deviceUpdated");

                        evritra.mivenor.service.common.log.LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: UIChanged-  deviceUpdated");
                        break;
                    case BusinessStatus.HAVE_UPDATE:
                        evritra.mivenor.service.common.log.LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: UIChanging-  deviceNewVersion");
                        ManagerUIClass.Instance.DisplayView = "E1546CE7-4F79-4ACA-BAF4-FC34137A442E";

                        evritra.mivenor.service.common.log.LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: UIChanged-  deviceNewVersion");
                        break;
                    case BusinessStatus.ROM_TRANSFER_START:
                        LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: BusinessStatus.ROM_TRANSFER_START ");
                        break;
                    case BusinessStatus.ROM_TRANSFER_FINISHED:
                        LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: BusinessStatus.ROM_TRANSFER_FINISHED ");
                        break;
                    case BusinessStatus.ROM_TRANSFER_FAILED:
                        LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: BusinessStatus.ROM_TRANSFER_FAILED ");
                        StaticHelper.IsExecuteWork = false;
                        break;
                    case BusinessStatus.READY_FOR_UPDATE:
                        LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: BusinessStatus.READY_FOR_UPDATE ");
                        break;
                    case BusinessStatus.PHONE_UPDATE_BEGIN:
                        LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: BusinessStatus.PHONE_UPDATE_BEGIN ");
                        break;
                    case BusinessStatus.PHONE_UPDATE_SUCCESS:
                        LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: BusinessStatus.PHONE_UPDATE_SUCCESS ");
                        StaticHelper.IsExecuteWork = false;
                        break;
                    case BusinessStatus.PHONE_UPDATE_FAILED:
                        LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: BusinessStatus.PHONE_UPDATE_FAILED ");
                        StaticHelper.IsExecuteWork = false;
                        break;
                    case BusinessStatus.DEVICE_NOT_ENOUGH_SPACE:
                        LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Controls.UpdateRomFrame.CurrentDevice_OnBusinessStatusChanged: BusinessStatus.DEVICE_NOT_ENOUGH_SPACE ");
                        StaticHelper.IsExecuteWork = false;
                        break;
                    case BusinessStatus.INSTALL_APK_FAILED:
                    case BusinessStatus.INSTALL_APK_SUCCESS:
                    case BusinessStatus.INITIALIZE_DEVICE_SUCCESS:
                    case BusinessStatus.CHECK_DEVICE_UPDATE:
                    case BusinessStatus.INITIALIZE_DEVICE_STORAGE_INFO_FAILED:
                        break;
                    default:
                        break;
                }
            }));
        }

        private enum ProgressValueDeviceStatusType
        {
            Transfer,
            UpdateRom,
            Other
        }

        #region IDisposable 成员

        public void Dispose()
        {
            try
            {
                Avatar.Instance.DisposeEx();
            }
            catch (Exception)
            {

            }
        }

        #endregion
        public void Handle(Message msg)
        {
            if (msg.Key != "DisplayCurrentView") return;
            DisplayViewParams param = msg.Value as DisplayViewParams;
            if (param == null) return;
            string _viewId = param.ViewID;
            if ("553E87B6-A496-45D7-B878-170918C9565A" != _viewId)
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (_viewId != ManagerUIClass.Instance.DisplayView)
                    {
                        ManagerUIClass.Instance.DisplayView = _viewId;
                    }
                }));

        }
    }
}
