using System;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.framework.devicelistener.AdbAdptor;
using evritra.mivenor.service.framework.devicemgt.DeviceOperator;
using evritra.mivenor.service.framework.services.Device;
using Scanner = evritra.mivenor.service.framework.devicemgt.DeviceListener.DeviceManager;
using DeviceArgs = evritra.mivenor.service.framework.devicemgt.DeviceListener.DeviceArgs;

namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// The phone the plug-ins work on, as the device scan finds it: a phone that comes online on
    /// adb is read into an AndroidDevice, and every change of its status is told through
    /// DeviceStatusChanged.
    /// </summary>
    public class DeviceManager
    {
        private readonly object locker = new object();

        public DeviceManager()
        {
            DeviceConnectionManager = new DeviceConnectionManager();
        }

        public event EventHandler<DeviceEventHandlerArgs> DeviceStatusChanged;

        public Device.Device CurrentDevice
        {
            get { return Device.Device.Instance; }
        }

        public DeviceConnectionManager DeviceConnectionManager { get; private set; }

        /// <summary>
        /// The phone online now; null when none is.
        /// </summary>
        public DeviceInfoModel GetConnectDeviceInfo()
        {
            DeviceStatus status = Device.Device.Instance.CurrentStatus;
            return status == DeviceStatus.WM_DEVICE_ONLINE ? new DeviceInfoModel { Status = status } : null;
        }

        /// <summary>
        /// Tells the current status again, for a listener that has just joined.
        /// </summary>
        public void FireDeviceStatusChanged()
        {
            DeviceStatus status = Device.Device.Instance.CurrentStatus;
            DeviceStatusChanged?.Invoke(this, new DeviceEventHandlerArgs(Device.Device.Instance, status, status));
        }

        /// <summary>
        /// Starts the scan, once a second, of the phones that adb lists.
        /// </summary>
        public void Start()
        {
            Scanner.Instance.AdbDeviceStatusChanged += OnAdbDeviceStatusChanged;
            Scanner.Instance.Start();
        }

        public void Stop()
        {
            Scanner.Instance.Stop();
            Scanner.Instance.AdbDeviceStatusChanged -= OnAdbDeviceStatusChanged;
        }

        /// <summary>
        /// A phone online on adb becomes the current device, read by an adb snapshot, with status
        /// WM_DEVICE_ONLINE; a phone that left, or that adb may not use, is WM_DEVICE_OFFLINE. Only
        /// a change of status is told. A phone that left takes its ID with it unless a recipe holds
        /// it, so the scan tells the next phone as it told the first.
        /// </summary>
        internal void OnAdbDeviceStatusChanged(object sender, object e)
        {
            DeviceArgs args = (DeviceArgs)e;
            DeviceDataEx data = (DeviceDataEx)args.Data;
            Device.Device device = Device.Device.Instance;
            DeviceEventHandlerArgs change;
            lock (locker)
            {
                DeviceStatus previous = device.CurrentStatus;
                device.ID = data.Serial;
                device.ConnectSource = args.ConnectMode;
                DeviceConnectionManager.ConnectedDevices.Remove(data.Serial);
                if (data.State == DeviceStateEx.Online)
                {
                    AdbDevice snapshot = new AdbDevice();
                    snapshot.TakeSnapShot();
                    AndroidDevice androidDevice = new AndroidDevice();
                    androidDevice.Initialize(ref snapshot.Properties);
                    device.AndroidDevice = androidDevice;
                    device.CurrentStatus = DeviceStatus.WM_DEVICE_ONLINE;
                    DeviceConnectionManager.ConnectedDevices.Add(data.Serial);
                }
                else
                {
                    device.AndroidDevice = null;
                    device.CurrentStatus = DeviceStatus.WM_DEVICE_OFFLINE;
                    if (data.State == DeviceStateEx.Offline && !device.IsLockedForBusiness)
                    {
                        device.ID = null;
                    }
                }
                if (device.CurrentStatus == previous)
                {
                    return;
                }
                change = new DeviceEventHandlerArgs(device, previous, device.CurrentStatus);
            }
            DeviceStatusChanged?.Invoke(this, change);
        }
    }
}
