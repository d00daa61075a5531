using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Json;

using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.framework.devicelistener.UsbSdkListener.ApkDeviceReader;
using System.Text;
using System.Collections.Generic;
using evritra.mivenor.service.framework.devicelistener.AdbAdptor;
using evritra.mivenor.service.common.log;

namespace evritra.mivenor.service.framework.devicelistener.UsbSdkListener
{
    public class DeviceInfoReader
    {
        public bool SocketConnected { get; private set; }

        private const int BUFFSIZE = 1024;

        private const int MIN_PORT = 22680;
        private const int MAX_PORT = 32680;

        private int port;
        private IPEndPoint remoteServer;
        private Socket m_ClientSocket;

        private DateTime dtCheckStart;

        private String strErrorLog = string.Empty;

        private AndroidDevice Device { get; set; }

        private AdbDevice adbDevice{ get; set; }

        public DeviceInfoReader(AndroidDevice androidDevice, AdbDevice adbdevice)
        {
            this.port = PortChecker.GenerateAvailablePort(MIN_PORT, MAX_PORT);
            this.Device = androidDevice;
            this.adbDevice = adbdevice;
        }

        /// <summary>
        /// Returns the parsed DeviceInfo, or null in any of these cases: no APK installs, the
        /// service fails to start, connecting or reading throws, or the JSON does not parse. The
        /// finally block also runs on the early returns, so UnInstallApk is called even when
        /// installation failed.
        /// </summary>
        public DeviceInfo Receive()
        {
            Socket sock = null;
            int localport = -1;

            try
            {
                if(!InstallApk()){
                    return null;
                }
                // The port is chosen after installation and passed to the device service before
                // connecting. Connect succeeds only if something accepts on this host port once
                // StartRemoteDeviceInfoReaderService returns.
                localport = PortChecker.GenerateAvailablePort(MIN_PORT,MAX_PORT);
                IPEndPoint localSocket = new IPEndPoint(IPAddress.Parse("127.0.0.1"), localport);
                sock = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

                bool result = StartRemoteDeviceInfoReaderService(localport);
                if(!result){
                    return null;
                }
                Console.WriteLine("connecting port:{0} ...", localport);
                sock.Connect(localSocket);
                Console.WriteLine("connected port:{0}.", localport);

                // The loop body always returns, so at most one message is read per call.
                while (sock.Connected)
                {
                    int recv = 0;
                    byte[] buffer = new byte[BUFFSIZE];
                    StringBuilder sb = new StringBuilder();
                    // Chunks are appended until Receive returns 0 or a chunk shorter than BUFFSIZE
                    // arrives, which ends the message. A 2500-byte reply delivered as 1024 + 1024
                    // + 452 stops after the 452.
                    while ((recv = sock.Receive(buffer, BUFFSIZE, SocketFlags.None)) > 0)
                    {
                        sb.Append(Encoding.UTF8.GetString(buffer, 0, recv));
                        if (recv < BUFFSIZE)
                        {
                            break;
                        }
                    }

                    DeviceInfo deviceInfo = JSONHelper.parse<DeviceInfo>(sb.ToString());
                    LogHelper.LogInstance.Info("DeviceInfoReader Received msg:" + sb);
                    return deviceInfo;
                }
            }
            catch (Exception exc)
            {
                LogHelper.LogInstance.Error("DeviceInfoReader exit with exception: " + exc.ToString());
                return null;
            }
            finally
            {
                if (sock != null)
                {
                    // Errors while disconnecting are swallowed so that UnInstallApk below still
                    // runs.
                    try
                    {
                        if (sock.Connected)
                            sock.Disconnect(false);
                        sock.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                UnInstallApk();
            }
            return null;
        }

        private bool StartRemoteDeviceInfoReaderService(int port){
            //2.start remote device info reader service
            return this.adbDevice.StartDeviceInfoReaderService(port);
        }

        private bool StopRemoteDeviceInfoReaderService(int port) {
            return this.adbDevice.StopDeviceInfoReaderService(port);
        }

        private void UnInstallApk(){
            this.adbDevice.UninstallApk("com.evritra.st.deviceinforeader",-1);
        }

        /// <summary>
        /// Tries each candidate path in order and stops at the first file that exists and installs.
        /// Returns false when none does, including for an empty list.
        /// </summary>
        private bool InstallApk()
        {
            //1.create device info reader apk file
            IList<string> apks = CreateApks();
            foreach(string apk in apks){
                if (System.IO.File.Exists(apk) && this.adbDevice.InstallApk(apk, -1)){
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 根据Device的品牌生成apk
        /// </summary>
        /// <returns></returns>
        private IList<String> CreateApks()
        {
            // The brand is upper-cased before comparison, so "Motorola" matches MOTOROLA. A null
            // or empty brand stays empty and falls through to the combined list.
            string adbDeviceBrandName = string.Empty;

            if (!string.IsNullOrEmpty(this.Device.Brand))
            {
                adbDeviceBrandName = this.Device.Brand.ToUpper();
            }
            if (Constants.BRAND_EVRITRA_NAME.Equals(adbDeviceBrandName))
            {
                return CreateEvritraApks();
            }
            if (Constants.BRAND_MOTOROLA_NAME.Equals(adbDeviceBrandName))
            {
                return CreateMotoApks();
            }
            if (Constants.BRAND_ZUK_NAME.Equals(adbDeviceBrandName))
            {
                return CreateZukApks();
            }

            // For an unknown brand, Evritra packages are tried first, then Motorola, then ZUK.
            List<string> resList = new List<string>();
            //not match any brand
            resList.AddRange(CreateEvritraApks());
            resList.AddRange(CreateMotoApks());
            resList.AddRange(CreateZukApks());
            return resList;
        }

        /// <summary>
        /// Candidates are in the DeviceInfoReader folder under the application base directory and
        /// are tried in the order ODM, RD, RVD2, tablet.
        /// </summary>
        private IList<string> CreateEvritraApks()
        {
            String recoveryZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.RECOVERY_FOLDER);
            return new List<string>()
                {
                    Path.Combine(recoveryZip, Constants.DEVICEINFO_READERODM_APK_FILE),
                    Path.Combine(recoveryZip, Constants.DEVICEINFO_READERRD_APK_FILE),
                    Path.Combine(recoveryZip, Constants.DEVICEINFO_READERRVD2_APK_FILE),
                    Path.Combine(recoveryZip, Constants.DEVICEINFO_READERTABLET_APK_FILE)
                };
        }

        private IList<string> CreateMotoApks()
        {
            String recoveryZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.RECOVERY_FOLDER);
            return new List<string>()
                {
                    Path.Combine(recoveryZip, Constants.DEVICEINFO_READERMOTO_APK_FILE)
                };
        }

        private IList<string> CreateZukApks()
        {
            String recoveryZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.RECOVERY_FOLDER);
            return new List<string>()
                {
                    Path.Combine(recoveryZip, Constants.DEVICEINFO_READERZUK_APK_FILE)
                };
        }
    }

    public class DeviceReader_SN_IMEI
    {
        public string IMEI { get; set; }

        public string IMEI2 { get; set; }

        // Serial number.
        public string SN { get; set; }
    }

    public class PortChecker
    {
        /// <summary>
        /// One Random is shared by all callers. GenerateAvailablePort recreates it if it is null.
        /// </summary>
        private static Random R = new Random();

        /// <summary>
        /// Only ports with an active TCP listener on this machine count as in use.
        /// </summary>
        public static bool IsPortInUse(int port)
        {
            bool isInUse = false;

            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();

            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == port)
                {
                    isInUse = true;
                    break;
                }
            }
            return isInUse;
        }

        public static bool IsPortInUse(int port, ref string pid)
        {
            if (port < 0 && port < 65535 && pid != null)
            {
                return false;
            }

            using Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();

            p.StandardInput.WriteLine("netstat -ano -p tcp");
            // Sending exit makes cmd.exe end after netstat, so ReadLine eventually returns null
            // and the loop finishes.
            p.StandardInput.WriteLine("exit");
            string strLine = null;
            string target = ":" + port.ToString();
            while ((strLine = p.StandardOutput.ReadLine()) != null)
            {
                strLine = strLine.Trim();
                string[] arrLine = strLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (arrLine.Length == 5 && arrLine[1].EndsWith(target) && arrLine[4] != "0")
                {
                    pid = arrLine[4];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the PID found by netstat, or an empty string when no row matches.
        /// </summary>
        public static string GetProcessIdWhichUsedPort(int port)
        {
            string pid = string.Empty;
            IsPortInUse(port, ref pid);

            return pid;
        }

        /// <summary>
        /// Draws random ports until one has no active TCP listener, with no limit on attempts.
        /// Random.Next excludes max, so 22680 and 32680 give a port from 22680 to 32679.
        /// </summary>
        public static int GenerateAvailablePort(int min, int max)
        {
            int port = 0;
            if (null == R)
            {
                R = new Random();
            }
            int tmpPort;
            do
            {
                tmpPort = R.Next(min, max);
                port = tmpPort;
            } while (IsPortInUse(tmpPort));

            return port;
        }
    }

    public class JSONHelper
    {
        /// <summary>
        /// Deserializes with DataContractJsonSerializer. On any failure it writes the error to the
        /// console and returns default(T), which is null for a class such as DeviceInfo.
        /// </summary>
        public static T parse<T>(string jsonString)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
                {
                    return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
                }
            }
            catch (System.Exception err)
            {
                Console.WriteLine(err.ToString());
                return default(T);
            }
        }

        /// <summary>
        /// Serializes using the runtime type of jsonObject. On any failure, including a null
        /// argument, it writes the error to the console and returns an empty string.
        /// </summary>
        public static string stringify(Object jsonObject)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    new DataContractJsonSerializer(jsonObject.GetType()).WriteObject(ms, jsonObject);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch (System.Exception err)
            {
                Console.WriteLine(err.ToString());
                return String.Empty;
            }
        }
    }
}
