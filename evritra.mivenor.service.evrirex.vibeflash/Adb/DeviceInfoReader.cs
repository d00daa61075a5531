/*
 * Reads IMEI, IMEI2 and SN from a helper app on the device over a TCP socket. The constructor
 * picks a free local port, and Initialize must then create the socket before Run is called. Run
 * installs the helper when its version is older than required, starts its service behind an adb
 * forward, reads one JSON message into DeviceReader_SN_IMEI and uninstalls the helper again. Exit
 * closes the socket and removes the forward. Receive calls Exit itself on an error; after a
 * successful Run the caller must call it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.common.log;
using System.IO;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.common.utilities;

namespace evritra.mivenor.service.evrirex.vibeflash.Adb
{
    public class DeviceReader_SN_IMEI
    {
        public string IMEI { get; set; }

        public string IMEI2 { get; set; }

        public string SN { get; set; }
    }

    public class DeviceInfoReader
    {
        AndroidDevice Device { get; set; }

        AdbDevice adbDevice { get; set; }

        string strErrorLog = string.Empty;

        const int BUFFSIZE = 1024;
        /// <summary>
        /// Local port used for the adb forward and the socket. It is fixed at construction and
        /// shared by Receive, Exit and the start and stop service calls.
        /// </summary>
        private int port;

        const int MIN_PORT = 22680;

        const int MAX_PORT = 32680;

        public DeviceInfoReader(AndroidDevice androidDevice, AdbDevice adbDevice)
        {
            // A random port in [22680, 32680) that no local TCP listener held at this moment.
            port = PortChecker.GenerateAvailablePort(MIN_PORT, MAX_PORT);

            this.Device = androidDevice;
            this.adbDevice = adbDevice;
        }



        private IPEndPoint remoteServer;
        private Socket m_ClientSocket;
        public bool SocketConnected { get; private set; }

        /// <summary>
        /// Must run before Run, because it creates the socket and endpoint that Receive and Exit
        /// use. A closed Socket cannot connect again, so each new connection needs another call.
        /// </summary>
        public void Initialize()
        {
            remoteServer = new IPEndPoint(IPAddress.Parse("127.0.0.1"), port);
            m_ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            SocketConnected = false;
        }

        public DeviceReader_SN_IMEI Run()
        {
            // When preparation fails, null is returned without uninstalling the helper and without
            // removing any forward already made.
            if (!PrepareEnvironment())
                return null;

            DeviceReader_SN_IMEI dsi = Receive();
            // The helper is uninstalled whether or not Receive got a message. The socket and
            // forward stay open until Exit.
            adbDevice.UninstallApk("com.evritra.st.deviceinforeader", -1);

            return dsi;
        }


        private bool PrepareEnvironment()
        {

            // The version string must be an integer. "0" from a missing package is below any
            // positive required code, and a non-numeric value makes Convert.ToInt32 throw out of
            // Run.
            string currentVersionCode = adbDevice.GetDeviceInfoReaderVersionCode();

            if(Content.DEVICEINFOREADER_CURRENT_VERSION_CODE> Convert.ToInt32(currentVersionCode))
            {

                LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.PrepareEnvironment: InstallDeviceInfoReaderAPK Start.");
                if (!InstallDeviceInfoReaderAPK())
                {
                    LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.PrepareEnvironment: InstallDeviceInfoReaderAPK Failed.");
                    return false;
                }

                LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.PrepareEnvironment: InstallDeviceInfoReaderAPK Success.");
            }
            
            LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.PrepareEnvironment: Recovery Service Start.");
            bool serviceStarted = adbDevice.StartDeviceInfoReaderService(port); //启动恢复服务
            LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.PrepareEnvironment: Recovery Service End.");

            return serviceStarted;
        }

        private bool InstallDeviceInfoReaderAPK()
        {

            string apkPath = System.IO.Path.Combine(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Content.RECOVERY_FOLDER),
                                Content.DEVICEINFOREADER_APK_FILE);

            // The old copy is uninstalled before the local APK is checked, so a missing APK file
            // still removes it from the device.
            adbDevice.UninstallApk("com.evritra.st.deviceinforeader", -1);

            // Reaches the "No apk" log and returns false when the file is missing, when InstallApk
            // reports failure, and when it throws.
            if (File.Exists(apkPath))
            {
                try
                {
                    if (adbDevice.InstallApk(apkPath, -1))
                    {
                        LogHelper.LogInstance.Info(string.Format("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.InstallDeviceInfoReaderAPK Successfully install [MN:{0}][HWC:{1}][SN:{2}][APK:{3}]",
                            Device.ModelName, Device.HWCode, Device.MobileSN, apkPath));
                        return true;
                    }
                }
                catch
                {
                    LogHelper.LogInstance.Info(string.Format("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.InstallDeviceInfoReaderAPK Failed to install [MN:{0}][HWC:{1}][SN:{2}][APK:{3}]",
                        Device.ModelName, Device.HWCode, Device.MobileSN, apkPath));
                }
            }
            
            LogHelper.LogInstance.Info(string.Format("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.InstallDeviceInfoReaderAPK No apk can be installed to device [MN:{0}][HWC:{1}][SN:{2}]",
                                   Device.ModelName, Device.HWCode, Device.MobileSN));            
            return false;
        }

        public void Exit()
        {
            try
            {
                // The socket is disconnected only when connected, then closed; the forward is
                // removed either way. Errors, including a socket never created by Initialize, are
                // logged rather than thrown.
                if (m_ClientSocket.Connected)
                {
                    m_ClientSocket.Disconnect(false);
                }
                m_ClientSocket.Close();
                adbDevice.StopDeviceInfoReaderService(port);
            }
            catch(Exception ex)
            {
                LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.Exit Exception", ex);
            }            
        }


        private DeviceReader_SN_IMEI Receive()
        {
            try
            {
                LogHelper.LogInstance.Info(string.Format("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.Receive Connecting Port {0}:", port));
                
                Console.WriteLine("connecting port:{0} ...", port);
                m_ClientSocket.Connect(remoteServer);
                Console.WriteLine("connected port:{0}.", port);

                LogHelper.LogInstance.Info(string.Format("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.Receive Connected Port {0}:", port));
                while (m_ClientSocket.Connected)
                {
                    int recv = 0;
                    byte[] data = new byte[BUFFSIZE];
                    StringBuilder sb = new StringBuilder();

                    // Reads in 1024-byte chunks until a read returns fewer bytes, taking a short
                    // read as the end of the message. A message whose length is an exact multiple
                    // of 1024 needs one more Receive. That call blocks until more data arrives, or
                    // returns 0 when the peer closes.
                    recv = m_ClientSocket.Receive(data, BUFFSIZE, System.Net.Sockets.SocketFlags.None);
                    while (recv > 0)
                    {
                        sb.Append(System.Text.Encoding.UTF8.GetString(data, 0, recv));
                        if (recv < BUFFSIZE)
                            break;
                        recv = m_ClientSocket.Receive(data, BUFFSIZE, System.Net.Sockets.SocketFlags.None);
                    }

                    // Only one message is read: the method returns on the first pass of the loop
                    // and leaves the socket connected.
                    DeviceReader_SN_IMEI dsi = JsonHelper.DeserializeJson2Object<DeviceReader_SN_IMEI>(sb.ToString());
                    LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.Receive:"+sb.ToString());
                    return dsi;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.DeviceInfoReader.Receive Exception", ex);
                // On any exception the socket is closed and the forward removed before null is
                // returned.
                Exit();
            }

            return null;
        }

    }
}
