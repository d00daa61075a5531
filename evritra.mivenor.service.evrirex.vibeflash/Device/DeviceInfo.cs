/*
 * Pairs an IAndroidDevice with a ROM record and derives the ID, hardware code, model names and
 * version from it. Status changes reach each subscriber on its own thread-pool task, while
 * progress updates run synchronously on the caller's thread. ModelName, ModelNameEx and Version
 * read Device directly, so Initialize has to run before them; only HWCode checks for null.
 * CheckIMEI runs DeviceInfoReader when the serial number or IMEI is missing, and logs any failure
 * instead of throwing it.
 */
using System;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.evrirex.vibeflash.Adb;
using evritra.mivenor.service.common.log;
using System.Text.RegularExpressions;

namespace evritra.mivenor.service.evrirex.vibeflash.Device
{
    public class DeviceInfo
    {
        public IAndroidDevice Device { get; private set; }
        public RomInfo CurrentRom { get; set; }

        public DeviceInfo()
        {
            this.CurrentRom = new RomInfo();
        }

        public void Initialize(IAndroidDevice device)
        {
            this.Device = device;
        }

        /// <summary>
        /// 设备ID
        /// </summary>
        public string ID
        {
            get
            {
                // Delegates to the shared helper, so each read goes back to the ID file and may
                // return a new random value.
                return DeviceHelper.Instance.GetDeviceID();
            }
        }
        /// <summary>
        /// 设备硬件型号
        /// </summary>
        public string HWCode
        {
            get
            {
                if (this.Device != null)
                {
                    return Device.HWCode;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 设备型号
        /// </summary>
        public string ModelName
        {
            get
            {
                // 优先使用Ota型号：设备已经切换型号时，ModelName读取的是基础型号
                string name = Device.OtaModel;
                if (string.IsNullOrEmpty(name))
                    name = Device.ModelName;
                return name;
            }
        }
        /// <summary>
        /// 设备型号
        /// </summary>
        public string ModelNameEx
        {
            get
            {
                // 优先使用OS可读取的型号：MIUI设备获取到的OS型号是"unknown"
                string name = Device.ModelName;
                if (string.IsNullOrEmpty(name) || name.ToLowerInvariant().Equals("unknown"))
                    name = Device.OtaModel;
                return name;
            }
        }

        /// <summary>
        /// 设备当前系统版本
        /// </summary>
        public string Version
        {
            get
            {
                string version = string.Empty;
                string ro_hardware = Device.RoHardWare;
                // Hardware names longer than two characters that start with "sc", in any case, try
                // CustomerVersion first. For "sc9863a", CustomerVersion is used, falling back to
                // RomVersion when it is empty.
                if (!string.IsNullOrEmpty(ro_hardware) && ro_hardware.Length > 2 && "sc".Equals(ro_hardware.Substring(0, 2).ToLower()))
                {
                    version = Device.CustomerVersion;
                }
                if (string.IsNullOrEmpty(version))
                {
                    version = Device.RomVersion;
                }
                return version;
            }
        }
        /// <summary>
        /// 设备刷机状态
        /// 当状态改变时使用线程通知所有订阅者。
        /// </summary>
        private BusinessStatus m_status;
        public BusinessStatus Status
        {
            get { return m_status; }
            // The field is assigned before notifying, so handlers that read Status see the new
            // value. Each handler gets its own event args object and its own task, so delivery
            // order is not fixed. The try only covers starting the task; an exception thrown by a
            // handler surfaces on its task.
            set
            {
                m_status = value;
                //当状态改变时使用线程通知所有订阅者。
                if (this.OnBusinessStatusChanged != null)
                {
                    foreach (EventHandler<BusinessStatusChangedEventArgs> item in this.OnBusinessStatusChanged.GetInvocationList())
                    {
                        try
                        {
                            BusinessStatusChangedEventArgs args = new BusinessStatusChangedEventArgs(this, m_status);
                            System.Threading.Tasks.Task.Run(() => item(this, args));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        public event EventHandler<BusinessStatusChangedEventArgs> OnBusinessStatusChanged;//设备刷机状态更改事件
        public event EventHandler<ProgressChangedEventArgs> OnProgressChanged;//当前下载和升级进度更改事件
        /// <summary>
        /// Handlers run one at a time on the calling thread. Each has its own try, so one throwing
        /// handler does not stop the rest.
        /// </summary>
        public void FireProgressChanged(Object data)
        {
            if (this.OnProgressChanged != null)
            {
                foreach (EventHandler<ProgressChangedEventArgs> item in this.OnProgressChanged.GetInvocationList())
                {
                    try
                    {
                        item(this, new ProgressChangedEventArgs(data));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Removes everything except digits and dots before parsing, so "3.5 GB" gives 3.5. Empty
        /// input or text that does not parse, such as "1.2.3", gives 0.
        /// </summary>
        private float ConvertString2Float(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                string temp = Regex.Replace(data, "[^\\d.]", "");
                float number = 0.0f;
                float.TryParse(temp, out number);
                return number;
            }

            return 0;
        }

        /// <summary>
        /// Does nothing when both the serial number and IMEI are already set.
        /// </summary>
        public void CheckIMEI(ref AndroidDevice device)
        {
            if (string.IsNullOrEmpty(device.MobileSN) || string.IsNullOrEmpty(device.IMEI))
            {
                try
                {
                    LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfo.CheckIMEI() :Use APK to read IMEI start...");
                    AdbDevice adbDevice = new AdbDevice();
                    var deviceInfoReader = new DeviceInfoReader(device, adbDevice);
                    deviceInfoReader.Initialize();
                    deviceInfoReader.Run();
                    LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfo.CheckIMEI() :Use APK to read IMEI end.");
                }
                catch (Exception ex)
                {
                    LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfo.CheckIMEI() :Use APK to read IMEI Error . ex:" + ex.ToString());
                }
            }
        }
    }
}
