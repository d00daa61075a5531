/*
 * Keeps a serial-keyed table of attached devices and refreshes it once a second after Start turns
 * on the timer. Each scan asks the adb operator for devices and, when none answer, falls back to a
 * WMI query for USB entries from known manufacturers. The scan then reconciles the table under
 * deviceLock: it drops or marks Offline the serials that vanished, and adds or replaces the ones
 * it found. It reports changes through DeviceConnectionStatusChangedAction and
 * AdbDeviceStatusChanged, using the shared services.Device.Device.Instance to decide which devices
 * count for the second event.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.devicemgt.DeviceOperator;
using evritra.mivenor.service.framework.services.Device;
using SharpAdbClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Timers;

namespace evritra.mivenor.service.framework.devicemgt.DeviceListener
{
    public class DeviceManager
    {
        /// <summary>
        /// The timer is built disabled, so no scan runs until Start; its Elapsed handler runs on
        /// thread-pool threads, which is why the table needs a lock.
        /// </summary>
        private DeviceManager()
        {
            _UsbListener = new UsbListener();
            this._FastbootOperator = new FastbootOperator();
            this._AdbOperator = new AdbOperator();
            _ScanTimer = new Timer(1000);
            this._ScanTimer.Elapsed += new ElapsedEventHandler(ScanTimerHandler);
            this._ScanTimer.Enabled = false;
        }

        private UsbListener _UsbListener;
        private FastbootOperator _FastbootOperator;
        private AdbOperator _AdbOperator;

        private static DeviceManager _Instance = null;
        private static object locker = new object();
        public static DeviceManager Instance
        {
            get
            {
                // The outer null check avoids taking the lock on every read, and the inner check
                // stops two threads that both saw null from creating two managers.
                if (_Instance == null)
                {
                    lock (locker)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new DeviceManager();
                        }
                    }
                }
                return DeviceManager._Instance;
            }
        }

        /// <summary>
        /// Exists takes the same lock as ScanDevice, so it never sees the table halfway through a
        /// reconcile.
        /// </summary>
        public bool Exists(string id)
        {
            lock (deviceLock)
            {
                return _Devices.Keys.Contains(id);
            }
        }

        private object deviceLock = new object();
        private Dictionary<string, DeviceArgs> _Devices = new Dictionary<string, DeviceArgs>();
        /// <summary>
        /// A copy taken under the lock, so a caller can enumerate it while a scan goes on.
        /// </summary>
        public Dictionary<string, DeviceArgs> Devices
        {
            get
            {
                lock (deviceLock)
                {
                    return new Dictionary<string, DeviceArgs>(_Devices);
                }
            }
        }

        public event EventHandler<object> AdbDeviceStatusChanged;

        public Action<string, string, DeviceStateEx> DeviceConnectionStatusChangedAction;

        private Timer _ScanTimer;
        private long _scanLocker = 0l;
        private void ScanTimerHandler(object sender, ElapsedEventArgs e)
        {
            // A one-second tick can fire while the last scan is still running; this check skips
            // the new tick instead of running two scans at once. The counter is raised in the same
            // step as the check, so two ticks cannot both pass it.
            if (System.Threading.Interlocked.CompareExchange(ref _scanLocker, 1, 0) != 0)
            {
                return;
            }
            try
            {
                // The finally always brings the counter back to zero, even when ScanDevice throws.
                this.ScanDevice();
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref _scanLocker);
            }
        }
        public void Start()
        {
            _ScanTimer.Enabled = true;
        }
        public void Stop()
        {
            _ScanTimer.Enabled = false;
        }

        public void ScanDevice()
        {
            var adbDevices = this.ScanAdbDevice();

            lock (deviceLock)
            {
                var serialInCurrent = new List<string>(_Devices.Keys);
                // This relies on every Data in the scan result being a DeviceDataEx; Cast throws
                // InvalidCastException for any other type.
                var serialInAdb = adbDevices.Values.Select(n => n.Data).Cast<DeviceDataEx>().Select(n => n.Serial);
                // These are serials that are in the table but were not seen in this scan; for
                // example, table {A,B} and scan {B,C} gives {A}.
                var removeSerials = serialInCurrent.Except(serialInAdb).ToList();
                foreach (var k in removeSerials)
                {
                    var device = _Devices[k];
                    // The current device is kept in the table while it is locked for business, yet
                    // it is still marked Offline and reported below, so listeners see it go
                    // offline without losing its entry.
                    if (services.Device.Device.Instance.ID != k||!services.Device.Device.Instance.IsLockedForBusiness)
                    {
                        _Devices.Remove(k);
                    }
                    var data = device.Data as DeviceDataEx;
                    data.State = DeviceStateEx.Offline;
                    if(DeviceConnectionStatusChangedAction!=null)
                    {
                        DeviceConnectionStatusChangedAction(data.Serial,data.Model,data.State);
                    }
                    if (services.Device.Device.Instance.ID == k)
                    {
                        // Only the current device's disappearance raises AdbDeviceStatusChanged;
                        // other removals are reported through the action alone.
                        this.AdbDeviceStatusChanged?.Invoke(null, device);
                    }
                }

                foreach (var item in adbDevices)
                {
                    var data = (DeviceDataEx)item.Value.Data;
                    // Existing entries are replaced rather than kept, so the table always holds
                    // the newest DeviceArgs from this scan.
                    if (!_Devices.Keys.Contains(item.Key))
                    {
                        _Devices.Add(item.Key, item.Value);
                    }
                    else
                    {
                        _Devices[item.Key] = item.Value;
                    }
                    // Only Online devices are announced to the connection action; other states
                    // such as Unauthorized are stored silently.
                    if (data.State == DeviceStateEx.Online)
                    {
                        if (DeviceConnectionStatusChangedAction != null)
                        {
                            DeviceConnectionStatusChangedAction(data.Serial, data.Model, data.State);
                        }
                    }
                    // The event fires in three cases: no current device is set yet; this is the
                    // current device, which is recorded as offline and is not Unauthorized now; or
                    // this device is Online and its serial equals ChangeID. Handlers run while
                    // deviceLock is held, so other threads reading Devices or Exists wait until
                    // they return.
                    if (string.IsNullOrEmpty(services.Device.Device.Instance.ID) || 
                        (services.Device.Device.Instance.ID == item.Key && services.Device.Device.Instance.CurrentStatus == services.Device.DeviceStatus.WM_DEVICE_OFFLINE && data.State != DeviceStateEx.Unauthorized)||
                        (data.State==DeviceStateEx.Online && services.Device.Device.Instance.ChangeID == data.Serial)
                        )
                    {
                        this.AdbDeviceStatusChanged?.Invoke(null, item.Value);
                    }
                }
            }
        }
        /// <summary>
        /// The query returns Plug and Play entries of one device setup class only; the manufacturer
        /// check below narrows them further.
        /// </summary>
        private static string wmiDeviceQuery = @"SELECT * FROM Win32_PnPEntity WHERE ClassGuid='{eec5ad98-8080-425f-922a-dabf3de3f69a}'";
        private ManagementObjectSearcher wmiSearcher = new ManagementObjectSearcher(wmiDeviceQuery);
        /// <summary>
        /// Entries match only when the upper-cased Manufacturer value equals one of these names
        /// exactly.
        /// </summary>
        private string[] manufacturers = new string[]
            {
                "EVRITRA","MOTOROLA"
            };
        /// <summary>
        /// Returns the first matching entry whose PNPDeviceID starts with "USB", or null when none
        /// does. The serial it gives is the whole PnP id rather than an adb serial, and the state
        /// UsbDebugSwitchClosed tells callers that adb could not see the device.
        /// </summary>
        private DeviceDataEx findNewDeviceByWmi()
        {
            using (var results = wmiSearcher.Get())
            using (var collect = results.GetEnumerator())
            {
                while (collect.MoveNext())
                {
                    // Each ManagementObject is disposed at the end of its iteration, including the
                    // one returned early.
                    using var device = (ManagementObject)collect.Current;
                    var manufacturer = device["Manufacturer"];
                    var pnpid = device["PNPDeviceID"];
                    var serial = string.Empty;

                    if (manufacturer != null && pnpid != null
                        && manufacturers.Contains(manufacturer.ToString().ToUpper()))
                    {
                        var pnpDeviceId = pnpid.ToString();

                        if (pnpDeviceId.StartsWith("USB"))
                        {
                            serial = pnpDeviceId;
                            DeviceData data = new DeviceData();
                            data.Serial = serial;
                            var result = new DeviceDataEx(data);
                            result.State = DeviceStateEx.UsbDebugSwitchClosed;
                            return result;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Queries adb first. If adb returns nothing and WMI finds a device, adb is queried once
        /// more. If adb is still empty, the WMI entry is used, keyed by its PnP id. Dictionary.Add
        /// throws if two devices report the same serial.
        /// </summary>
        private Dictionary<string, DeviceArgs> ScanAdbDevice()
        {
            var adbDevices = new Dictionary<string, DeviceArgs>();
            var devices = this._AdbOperator.FindAdbDevices();
            if (devices == null || devices.Count == 0)
            {
                var wmiDevice = findNewDeviceByWmi();
                if (wmiDevice != null)
                {
                    LogHelper.LogInstance.Debug<DeviceManager>("Find device by wmi, Serial[" + wmiDevice.Serial + "]");
                    devices = this._AdbOperator.FindAdbDevices();
                    if (devices == null || devices.Count == 0)
                    {
                        var item = new DeviceArgs(services.Device.ConnectionSourceFlag.ADB_Client, wmiDevice);
                        adbDevices.Add(wmiDevice.Serial, item);
                    }
                    else
                    {
                        devices.ForEach(n =>
                        {
                            adbDevices.Add(n.Serial, new DeviceArgs(services.Device.ConnectionSourceFlag.ADB_Client, n));
                        });
                    }
                }
            }
            else
            {
                devices.ForEach(n =>
                {
                    adbDevices.Add(n.Serial, new DeviceArgs(services.Device.ConnectionSourceFlag.ADB_Client, n));
                });
            }
            return adbDevices;
        }
    }

    /// <summary>
    /// Pairs a connection source with a device payload. Both are fixed at construction, and
    /// ScanDevice expects Data to be a DeviceDataEx.
    /// </summary>
    public class DeviceArgs
    {
        public DeviceArgs(services.Device.ConnectionSourceFlag mode, object data)
        {
            this.ConnectMode = mode;
            this.Data = data;
        }

        public services.Device.ConnectionSourceFlag ConnectMode { get; }
         
        public object Data { get; }
    }
}
