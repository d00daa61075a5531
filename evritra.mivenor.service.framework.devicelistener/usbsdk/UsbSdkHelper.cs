/*
 * Loads a native USB library at run time, binds its exported functions to delegates, and hands it
 * a callback through which it reports events as numeric command codes with JSON text. Initialize
 * must run before Start, which registers that callback. Stop asks KillAdbProcess to end processes
 * named adb and MagicAdb, stops native listening, frees the library and clears the shared
 * singleton. The callback turns selected codes into device status events. On an online code it
 * snapshots the device, then fills missing serial and IMEI values on a background thread before
 * reporting it online. The current device and a finished flag are shared between the callback
 * thread, that worker and GetExistsDevice.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.devicelistener.UsbSdkListener;
using evritra.mivenor.service.framework.devicelistener.AdbAdptor;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace evritra.mivenor.service.framework.devicelistener.usbsdk
{
    /// <summary>
    /// Two values numbered from one, so ByValue is 1 and ByRef is 2.
    /// </summary>
    public enum ArgPossType
    {
        ByValue = 1,
        ByRef,
    }

    /// <summary>
    /// A single process-wide watcher: the constructor is private and the one instance lives in a
    /// static field, so all state below belongs to that instance.
    /// </summary>
    public class UsbSdkHelper : AbstractDeviceWatcher
    {

        #region SDK消息定义

        /// <summary>
        /// Command codes the native library passes as the first callback argument; they run
        /// consecutively from 11024 to 11077, and codes without a case in usb_sdk_event_callback
        /// fall to its default branch and only reset the finished flag.
        /// </summary>
        private const int WM_ADB_OPEN = 11024;
        private const int WM_DRIVER_DOWNLOADING = 11025;
        private const int WM_DRIVER_DOWNLOAD_ACCESS_URL_FAIL = 11026;
        private const int WM_DRIVER_DOWNLOAD_PROGRESS = 11027;
        private const int WM_DRIVER_DOWNLOAD_FAIL = 11028;
        private const int WM_DRIVER_INSTALLING = 11029;
        private const int WM_DRIVER_INSTALLING_FAIL = 11030;
        private const int WM_APK_INSTALLING = 11031;
        private const int WM_APK_INSTALLING_FAIL = 11032;
        private const int WM_APK_INSTALLING_SUCCESS = 11033;
        private const int WM_PHONE_ADBDEBUG_EXCEPTION = 11034;
        private const int WM_PHONE_VERSION_FORCE_UPGRADE = 11035;//升级包强制用户升级
        private const int WM_DRIVER_CHECK_FAIL = 11036;
        private const int WM_TRY_CONNECT_PHONE = 11037;
        private const int WM_CONNECT_PHONE_SUCCESS = 11038;
        private const int WM_CONNECT_PHONE_FAIL = 11039;
        private const int WM_RESCAN_PHONE_BYADB = 11040;
        private const int WM_CHECK_PHONE_FAIL = 11041;
        private const int WM_DEVICE_OFFLINE = 11042;
        private const int WM_PC_VERSION_FORCE_UPGRADE = 11043;//升级包强制用户升级
        private const int WM_PHONE_VERSION_UPGRADE = 11044;//手机不需要强制用户升级，但可以升级
        private const int WM_PHONE_SN_CONFLICT = 11045;
        private const int WM_PHONE_SN_ERROR = 11046;

        //流程细粒度
        private const int WM_USB_CHECKING = 11047;
        private const int WM_USB_CHECK_COMPLETE = 11048;
        private const int WM_CHECKING_ADBMODE = 11049;
        private const int WM_CHECKING_ADB_DRIVER = 11050;
        private const int WM_CHECKING_ADB_CONNECTING = 11051;
        private const int WM_CHECKING_ADB_DEVICE_STATUS = 11052;
        private const int WM_CHECKING_APK_INSTALL = 11053;
        private const int WM_CHECKING_APK_STARTING = 11054;
        private const int WM_CHECKING_APK_VERSION = 11055;
        private const int WM_INSTALLING_LESAFE_APK_VERSION = 11056;
        private const int WM_INSTALLING_LEPOWER_APK_VERSION = 11057;

        private const int WM_WAIT_DRIVER_INSTALL = 11058;
        private const int WM_KILL_THIRDPARTY_ADBSERVER = 11059;
        private const int WM_RESTART_ADBSERVER = 11060;
        private const int WM_HIDE_ALLWINDOW = 11061;
        private const int WM_DRIVER_DOWNLOAD_SUCCESS = 11062;
        private const int WM_DRIVER_INSTALLING_SUCCESS = 11063;
        private const int WM_RESTART_OS = 11064;
        private const int WM_ADB_DEBUG_ALWAY_FAIL = 11065;
        private const int WM_FOUND_SECOND_PHONE = 11066;
        private const int WM_SWITCH_PHONE = 11067;
        private const int WM_DEVICE_ONLINE = 11068;
        private const int WM_FOUND_WIFI_PHONE = 11069;
        private const int WM_KILL_ADBSERVER_FAIL = 11070;
        private const int WM_KILL_ADBSERVER_FAIL_1 = 11071;

        private const int WM_DRIVER_RESTART_OS = 11072;
        private const int WM_DRIVER_NOT_DRIVER = 11073;

        private const int WM_ALWAYS_NOT_CONNECT = 11074;
        private const int WM_ANDROID_SYSTEM_ERR = 11075;
        private const int WM_PHONE_ADBDEBUG_AUTH = 11076;
        private const int WM_PHONE_SILENT_ADB_NOT_OPEN = 11077;
        #endregion

        // Instance For Usb Sdk Helper
        private static UsbSdkHelper usbhelper = new UsbSdkHelper();

        /// <summary>
        /// Instance For Helper
        /// </summary>
        public static UsbSdkHelper Instance
        {
            // The instance is built when the class is first used; Stop sets the static field to
            // null, so reads after Stop return null.
            get 
            { 
                return usbhelper; 
            }
        }


        #region Common Members

        #region Delegate 

        /// <summary>
        /// Signature the native code calls back with: a command code and ANSI text parsed as JSON,
        /// using the cdecl convention so the native side and the marshaled function pointer agree.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int ONUSBHELPEREVENT_CB(UInt32 command, string device_info);

        /// <summary>
        /// USBSDK.dll 消息下发
        /// </summary>
        /// <param name="msg">下发的消息</param>
        private delegate void fp_IUSB_SendMessage(string msg);

        /// <summary>
        /// USBSDK.dll 是否有手机连接
        /// </summary>
        /// <returns>是否有手机连接</returns>
        private delegate bool fp_IUSB_hasPhone();

        /// <summary>
        /// USBSDK.dll 是否为手机
        /// </summary>
        /// <param name="device_info">设备信息</param>
        /// <returns>是否为手机</returns>
        private delegate bool fp_IUSB_isPhone(string device_info);
        /// <summary>
        /// USBSDK.dll 开启usb监听
        /// 消息注册回调函数
        /// </summary>
        /// <param name="pfun">回调函数句柄</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate void fp_IUSB_start(IntPtr pfun);

        /// <summary>
        /// USBSDK.dll 启动adb service
        /// </summary>
        private delegate void fp_IUSB_startAdbServer();

        /// <summary>
        /// USBSDK.dll 停止usb监听
        /// </summary>
        /// <returns>Int32</returns>
        private delegate Int32 fp_IUSB_stop();

        #endregion


        /// <summary>
        /// Module handle from DynamicDllHelper; non-zero only after Initialize loaded the library
        /// and until Stop frees it, and Stop uses it to decide whether there is anything to tear
        /// down.
        /// </summary>
        IntPtr husbSdkHandle = IntPtr.Zero;

        /// <summary>
        /// Bound to exported functions only when the library loads; if it does not, they stay null
        /// and each wrapper method below throws NullReferenceException when called.
        /// </summary>
        fp_IUSB_start m_usbStart = null;
        fp_IUSB_isPhone m_usbIsPhone = null;
        fp_IUSB_stop m_usbStop = null;
        fp_IUSB_SendMessage m_usbSendMessage = null;
        fp_IUSB_startAdbServer m_usbStartAdbServer = null;
        fp_IUSB_hasPhone m_usbHasPhone = null;

        /// <summary>
        /// Native-callable pointer to callback, handed to IUSB_start by Start.
        /// </summary>
        IntPtr usbStartCallbackPtr = IntPtr.Zero;
        /// <summary>
        /// Referenced here for the whole time the native side holds usbStartCallbackPtr; Stop drops
        /// it only after IUSB_stop has run.
        /// </summary>
        ONUSBHELPEREVENT_CB callback = null;
        /// <summary>
        /// Device of the latest online event, replaced on each online code and nulled on offline;
        /// the worker thread compares against it to detect that its device is stale.
        /// </summary>
        AndroidDevice device;
        AdbDevice m_adbdevice;
        /// <summary>
        /// Volatile because the callback thread clears it, the online worker sets it, and
        /// GetExistsDevice reads it from any caller thread.
        /// </summary>
        private volatile bool initializeFinish = false;
        /// <summary>
        /// Worker of the latest online event only; earlier workers are no longer referenced and
        /// cannot be aborted.
        /// </summary>
        Thread onlinethread;


        private UsbSdkHelper()
        {
        }

        #endregion


        #region override methods

        /// <summary>
        /// 重写基类方法：初始化，初始化USBSDK
        /// </summary>
        public override void Initialize(object args)
        {
            // args must carry the library path as its ToString text; a null args throws
            // NullReferenceException before anything is loaded.
            DynamicDllHelper dllHelper = new DynamicDllHelper();
            string dllPath = args.ToString();
            LogHelper.LogInstance.Info(string.Format("evritra.mivenor.service.framework.devicelistener.usbsdk: LoadDll USBSDK.DLL From '{0}'", dllPath));
            husbSdkHandle = dllHelper.LoadDll(dllPath);
            // On load failure only an error is logged and no exception reaches the caller; the
            // delegates and the callback pointer stay unset.
            if (husbSdkHandle != IntPtr.Zero)
            {
                // Six exports are bound here; m_usbStart and the callback pointer are the ones
                // Start needs.
                m_usbStart = dllHelper.LoadDelegate<fp_IUSB_start>("IUSB_start");
                m_usbIsPhone = dllHelper.LoadDelegate<fp_IUSB_isPhone>("IUSB_isPhone");
                m_usbStop = dllHelper.LoadDelegate<fp_IUSB_stop>("IUSB_stop");
                m_usbSendMessage = dllHelper.LoadDelegate<fp_IUSB_SendMessage>("IUSB_SendMessage");
                m_usbStartAdbServer = dllHelper.LoadDelegate<fp_IUSB_startAdbServer>("IUSB_startAdbServer");
                m_usbHasPhone = dllHelper.LoadDelegate<fp_IUSB_hasPhone>("IUSB_hasPhone");

                // The callback is created and converted before Start so Start can pass the ready
                // pointer straight to IUSB_start.
                callback = new ONUSBHELPEREVENT_CB(usb_sdk_event_callback);
                usbStartCallbackPtr = ConvertDelegate2IntPtr(callback);

                LogHelper.LogInstance.Info(string.Format("evritra.mivenor.service.framework.devicelistener.usbsdk: Load USBSDK.DLL From '{0}' Success", dllPath));
            }
            else
            {
                LogHelper.LogInstance.Error(string.Format("evritra.mivenor.service.framework.devicelistener.usbsdk: Load USBSDK.DLL From '{0}' Failed", dllPath));
            }
        }

        /// <summary>
        /// 重写基类方法：开始监控，启动附件监听
        /// </summary>
        public override void Start()
        {
            LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.usbStart(IntPtr funcPtr): Started listening device");
            
            // Zero here when Stop has cleared it or Initialize failed; rebuilding it also puts a
            // fresh delegate back into the callback field to keep it alive.
            if (usbStartCallbackPtr == IntPtr.Zero)
            {
                callback = new ONUSBHELPEREVENT_CB(usb_sdk_event_callback);
                usbStartCallbackPtr = ConvertDelegate2IntPtr(callback);
            }
            
            // If Initialize failed to load the library, or Stop freed it, this delegate is null
            // and the call throws.
            m_usbStart(usbStartCallbackPtr);
        }

        /// <summary>
        /// 重写方法：停止监控，关闭USBSDK（必须关闭）
        /// </summary>
        public override void Stop()
        {
            LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: Dispose USBSDK.DLL Start");
            // Teardown runs only when a library is loaded; the static instance is cleared either
            // way below.
            if (husbSdkHandle != IntPtr.Zero)
            {
                // Order matters: adb processes are ended first, then native listening is stopped,
                // and only then is the library freed, since its functions cannot be called once it
                // is unloaded.
                try
                {
                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: Kill 'adb' Process Start");
                    this.KillAdbProcess("adb");
                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: Kill 'adb' Process Success");

                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: Kill 'MagicAdb' Process Start");
                    this.KillAdbProcess("MagicAdb");
                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: Kill 'MagicAdb' Process Success");

                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: usbStop() Start");
                    this.usbStop();
                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: usbStop() Success");

                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: FreeLibrary USBSDK.DLL Start");
                    DynamicDllHelper.FreeLibrary(husbSdkHandle);
                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: FreeLibrary USBSDK.DLL Success");
                    // Fields are reset only after every step succeeded; an exception in any step
                    // skips the rest, leaves the handle non-zero and is swallowed by the empty
                    // catch.
                    callback = null;
                    m_usbStart = null;
                    usbStartCallbackPtr = IntPtr.Zero;
                    husbSdkHandle = IntPtr.Zero;
                }
                catch (System.Exception)
                {
                }
            }

            // Runs even when no library was loaded or teardown threw.
            usbhelper = null;
            LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.Dispose: Dispose USBSDK.DLL Success");
        }

        public override object GetExistsDevice(ref bool initializeFinish)
        {
            // Copies the finished flag out through the ref parameter and returns the current
            // device, which is null before any online event and after an offline one; the flag is
            // true only once an online worker has completed for a device still current, until the
            // next callback clears it.
            initializeFinish = this.initializeFinish;
            return device; ;
        }

        #endregion
        
        #region usbsdk methods
        /// <summary>
        /// 暴露USBSDK.dll 是否手机设备
        /// </summary>
        /// <param name="device_info">设备信息</param>
        /// <returns>是否为手机</returns>
        public bool usbIsPhone(string device_info)
        {
            // Calls straight into the library with the given device text and logs the answer;
            // nothing is cached.
            bool result = m_usbIsPhone(device_info);
            LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.usbIsPhone(string device_info): Device Is A Phone - " + result.ToString());
            return result;
        }

        /// <summary>
        /// 暴露USBSDK.dll 停止usb监听
        /// </summary>
        /// <returns>Int32</returns>
        public int usbStop()
        {
            LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.usbStop(): usbStop");
            // Returns whatever integer IUSB_stop gives, unchanged; Stop ignores it.
            return m_usbStop();
        }

        /// <summary>
        /// 暴露USBSDK.dll 开启usb监听
        /// </summary>
        /// <param name="funcPtr">回调函数句柄</param>
        public void usbStart(IntPtr funcPtr)
        {
            // Passes any pointer through without keeping a delegate alive; the delegate behind
            // funcPtr has to stay referenced by the caller for as long as the native side may call
            // it.
            m_usbStart(funcPtr);
        }
        /// <summary>
        /// 暴露USBSDK.dll 消息下发
        /// </summary>
        /// <param name="msg">下发的消息</param>
        public void usbSendMessage(string msg)
        {
            m_usbSendMessage(msg);
        }

        /// <summary>
        /// 暴露USBSDK.dll 启动adb service
        /// </summary>
        public void usbStartAdbServer()
        {
            LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.usbStartAdbServer(): usbStartAdbServer");
            m_usbStartAdbServer();
        }

        /// <summary>
        /// 暴露USBSDK.dll 是否有手机连接
        /// </summary>
        /// <returns>是否有手机连接</returns>
        public bool usbHasPhone()
        {
            return m_usbHasPhone();
        }


        /// <summary>
        /// ConvertDelegate2IntPtr
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public IntPtr ConvertDelegate2IntPtr(Delegate callback)
        {
            // The returned pointer does not keep callback alive; it stays valid only while the
            // delegate object is still referenced, which is why the callback field exists.
            return Marshal.GetFunctionPointerForDelegate(callback);
        }

        #endregion

        #region Callback

        /// <summary>
        /// 回调函数
        /// </summary>
        /// <param name="command">回调消息</param>
        /// <param name="device_info">设备的信息，为JSON格式相关数据</param>
        /// <returns>执行结果</returns>
        private int usb_sdk_event_callback(UInt32 command, string device_info)
        {
            // Starts as an empty object so that, if parsing throws, the field lookups below return
            // null and the cases that read JSON skip their work.
            JObject deviceInfoObject = new JObject();

            try
            {
                // Whatever DeserializeJson2JObject returns replaces the empty object, so the null
                // checks below still matter.
                deviceInfoObject = JsonHelper.DeserializeJson2JObject(device_info);
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("evritra.mivenor.service.framework.devicelistener.usbsdk.usb_sdk_event_callback: Convert device_info To JObject Failed", ex);
            }

            // Every callback, whatever its code, clears the finished flag before dispatching, so
            // GetExistsDevice reports not finished until an online worker completes after the most
            // recent callback.
            initializeFinish = false;
            switch (command)
            {
                case WM_ADB_OPEN:
                    LogHelper.LogInstance.Info("Usb sdk callback status: WM_ADB_OPEN");
                    break;

                case WM_DRIVER_DOWNLOADING:
                    LogHelper.LogInstance.Info("Usb sdk callback status: WM_DRIVER_DOWNLOADING");
                    this.FireDeviceStatusChanged(new DeviceEventArgs(DeviceStatus.DRIVER_DOWNLOADING));
                    break;

                case WM_DRIVER_DOWNLOAD_PROGRESS:
                    LogHelper.LogInstance.Info("Usb sdk callback status: WM_DRIVER_DOWNLOAD_PROGRESS");
                    // Example: a payload of {"down_progress": 42} fires DRIVER_DOWNLOAD_PROGRESS
                    // with 42; a value whose text int.Parse rejects, such as 42.5, throws and is
                    // swallowed, so no event fires for it, as with a non-scalar value, which the
                    // as cast turns into null.
                    if (deviceInfoObject != null && deviceInfoObject["down_progress"] != null)
                    {
                        try
                        {
                            JValue down_progress = deviceInfoObject["down_progress"] as JValue;
                            LogHelper.LogInstance.Info(string.Format("evritra.mivenor.service.framework.devicelistener.usbsdk.usb_sdk_event_callback: WM_DRIVER_DOWNLOAD_PROGRESS {0}", down_progress.ToString()));
                            this.FireDeviceStatusChanged(new DeviceEventArgs(DeviceStatus.DRIVER_DOWNLOAD_PROGRESS, int.Parse(down_progress.ToString())));
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    break;

                case WM_DRIVER_INSTALLING_FAIL:
                    LogHelper.LogInstance.Info("Usb sdk callback status: WM_DRIVER_INSTALLING_FAIL");
                    this.FireDeviceStatusChanged(new DeviceEventArgs(DeviceStatus.DRIVER_INSTALLING_FAIL));
                    // The callback thread sleeps 10 ms after raising the event, so the native
                    // caller is held that long before the call returns.
                    Thread.Sleep(10);
                    break;

                case WM_TRY_CONNECT_PHONE:
                    LogHelper.LogInstance.Info("Usb sdk callback status: WM_TRY_CONNECT_PHONE");
                    this.FireDeviceStatusChanged(new DeviceEventArgs(DeviceStatus.TRY_CONNECT_PHONE));
                    break;

                // WM_PHONE_ADBDEBUG_EXCEPTION has no body of its own and falls through, so it is
                // handled exactly like an online event.
                case WM_PHONE_ADBDEBUG_EXCEPTION:
                case WM_DEVICE_ONLINE:
                    LogHelper.LogInstance.Info("Usb sdk callback status: WM_DEVICE_ONLINE");
                    // Device and snapshot are built synchronously on the callback thread, before
                    // this call returns to the native side; only the IMEI lookup is moved to a
                    // worker.
                    device = new AndroidDevice();

                    m_adbdevice = new AdbDevice();
                    m_adbdevice.TakeSnapShot();

                    device.Initialize(ref m_adbdevice.Properties);
                    AndroidDevice onlineDevice = device;
                    AdbDevice onlineAdbDevice = m_adbdevice;
                    
                    onlinethread = new Thread(new ThreadStart(() =>
                        {
                            try
                            {
                                // A newer online event that replaced device before this worker ran
                                // also fails this test; the worker then does nothing, as the
                                // finally check fails too.
                                if(onlineDevice == device)
                                {
                                    // The lambda keeps this device and its snapshot, as an offline
                                    // event in between nulls the fields; a device that has gone is
                                    // neither finished nor reported online.
                                    this.CheckIMEI(ref onlineDevice, onlineAdbDevice);

                                    // The flag is set after the IMEI read and only if no offline
                                    // or newer online event replaced the device meanwhile; a throw
                                    // from the read leaves it false.
                                    initializeFinish = onlineDevice == device;
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                            finally
                            {
                                 // The online event fires even if the IMEI read throws, so
                                 // listeners always hear of a device still online, possibly with
                                 // incomplete numbers.
                                 if (onlineDevice == device)
                                     this.FireDeviceStatusChanged(new DeviceEventArgs(DeviceStatus.DEVICE_ONLINE, onlineDevice));
                            }
                           
                        }));

                    // As a background thread it does not keep the process running at exit.
                    onlinethread.IsBackground = true;
                    onlinethread.Start();

                   
                    break;

                case WM_DEVICE_OFFLINE:
                    LogHelper.LogInstance.Info("Usb sdk callback status: WM_DEVICE_OFFLINE");
                    // Fields are cleared before the abort, so a worker that keeps running still
                    // sees its device as stale and neither sets the flag nor reports online.
                    device = null;
                    m_adbdevice = null;
                    try
                    {
                        if (onlinethread != null)
                        {
                            // Only the most recent worker is targeted, and any exception the abort
                            // raises is ignored so the offline event below still fires.
                            onlinethread.Abort();
                        }
                    }
                    catch (System.Exception)
                    {
                    }


                    this.FireDeviceStatusChanged(new DeviceEventArgs(DeviceStatus.DEVICE_OFFLINE));
                    break;

                // These progress codes are accepted without any action beyond the flag reset
                // above.
                case WM_CHECKING_ADBMODE:

                    break;
                case WM_CHECKING_ADB_DRIVER:

                    break;
                case WM_CHECKING_ADB_CONNECTING:

                    break;

                case WM_WAIT_DRIVER_INSTALL:

                    break;

                case WM_KILL_THIRDPARTY_ADBSERVER:
                    LogHelper.LogInstance.Info("Usb sdk callback status: WM_KILL_THIRDPARTY_ADBSERVER");
                    try
                    {
                        // An optional kill-name field names one extra process to end first; a
                        // missing field skips this, and a non-scalar value makes the as cast yield
                        // null and throw, which is swallowed.
                        if (deviceInfoObject != null && deviceInfoObject["kill-name"] != null)
                        {
                            JValue ops = deviceInfoObject["kill-name"] as JValue;
                            this.KillAdbProcess(ops.Value.ToString());
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    // Processes named adb are ended in every case, then RESTART_ADB_SERVER is
                    // raised.
                    this.KillAdbProcess("adb");
                    this.FireDeviceStatusChanged(new DeviceEventArgs(DeviceStatus.RESTART_ADB_SERVER));
                    break;

                default:
                    break;
            }
            // The native side receives 1 on every path that gets here, regardless of the command.
            return 1;
        }

        /// <summary>
        /// Fills in serial number, IMEI and second IMEI from DeviceInfoReader, only when at least
        /// one of the three is empty; values already present are kept.
        /// </summary>
        private void CheckIMEI(ref AndroidDevice androidDeviceCheck,AdbDevice adbdevice)
        {
            if (string.IsNullOrEmpty(androidDeviceCheck.MobileSN) ||
               string.IsNullOrEmpty(androidDeviceCheck.IMEI) ||
               string.IsNullOrEmpty(androidDeviceCheck.IMEI2))
            {
                try
                {
                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.CheckIMEI() :Use APK to read IMEI start...");
                    // The reader gets both the device and its adb snapshot; Receive may return
                    // null, which leaves the device untouched.
                    DeviceInfoReader deviceInfoReader = new DeviceInfoReader(androidDeviceCheck,adbdevice);

                    DeviceInfo info = deviceInfoReader.Receive();
                    if (info != null)
                    {
                        LogHelper.LogInstance.Info(string.Format("evritra.mivenor.service.framework.devicelistener.usbsdk.CheckIMEI() :[IMEI: {0}] [IMEI2: {1}] [SN: {2}] [PN: {3}]", info.IMEI, info.IMEI2, info.SN, info.PN));

                        // Each field is reset independently. Example: with SN set and both IMEIs
                        // empty, only ResetIMEI and ResetIMEI2 run, taking info.IMEI and
                        // info.IMEI2 even if those are empty too.
                        if (string.IsNullOrEmpty(androidDeviceCheck.MobileSN))
                        {
                            androidDeviceCheck.ResetMobileSN(info.SN);
                        }

                        if (string.IsNullOrEmpty(androidDeviceCheck.IMEI))
                        {
                            androidDeviceCheck.ResetIMEI(info.IMEI);
                        }

                        if (string.IsNullOrEmpty(androidDeviceCheck.IMEI2))
                        {
                            androidDeviceCheck.ResetIMEI2(info.IMEI2);
                        }
                    }
                    LogHelper.LogInstance.Info("evritra.mivenor.service.framework.devicelistener.usbsdk.CheckIMEI() :Use APK to read IMEI end.");
                }
                catch (System.Exception ex)
                {
                    // Errors are logged and not rethrown, so the online worker goes on to set the
                    // finished flag and fire the online event with whatever values the device
                    // holds.
                    LogHelper.LogInstance.Error("evritra.mivenor.service.framework.devicelistener.usbsdk.CheckIMEI() :Use APK to read IMEI Error . ex:" + ex.ToString());
                }
            }
        }

        #endregion
    }

    
}
