/*
 * Drives one Android device through adb. AdbCommand carries a command string and an optional
 * timeout. AdbDevice builds such commands with AdbCmdRunner, runs them, and reads either their
 * text output or their exit code. TakeSnapShot fills the Properties dictionary from several
 * sources: getprop (through Prop), the iphonesubinfo dumps, a getprop fallback for the IMEI,
 * Battery, Storage and a check for a runnable su. GetProperty reads from that dictionary
 * afterwards. Most other methods push, install, uninstall or delete, or start activities and send
 * broadcasts, and most judge success by whether the output contains "fail" in any case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using evritra.mivenor.service.common.log;
using Newtonsoft.Json;

namespace evritra.mivenor.service.framework.devicelistener.AdbAdptor
{
    /// <summary>
    /// Holds an adb command line and its timeout; a new command has Timeout -1 until WithTimeout
    /// sets one.
    /// </summary>
    public class AdbCommand
    {
        public string Command { get; private set; }

        public int Timeout { get; private set; }

        public AdbCommand(string command)
        {
            Command = command;
            Timeout = -1;
        }

        /// <summary>
        /// Sets the timeout on this same instance and returns it, so
        /// FormAdbCommand(...).WithTimeout(t) can be handed straight to the runner.
        /// </summary>
        public AdbCommand WithTimeout(int timeout)
        {
            Timeout = timeout;
            return this;
        }
    }

    public class AdbDevice
    {
        /// <summary>
        /// Null until TakeSnapShot runs; each snapshot replaces it with a new dictionary, so
        /// entries from an earlier snapshot are not kept.
        /// </summary>
        public Dictionary<string, string> Properties;

        /// <summary>
        /// TakeSnapShot must have run first, since Properties is null before then. A key that was
        /// never added gives an empty string, but a key stored from a system property absent in the
        /// getprop output holds null and returns null.
        /// </summary>
        public string GetProperty(string PropertyName)
        {
            if (Properties.ContainsKey(PropertyName))
                return Properties[PropertyName];
            else
                return string.Empty;
        }

        public void TakeSnapShot()
        {
            InitializeImple();
        }

        public long GetFileSize(string fileName)
        {
            // Takes the fourth whitespace-separated field of the ls -l line as the size, but only
            // when the line splits into exactly seven fields; "f1 f2 f3 2048 f5 f6 name" gives
            // 2048. Any other field count, empty output or an unparsable field gives 0.
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "ls", "-l", fileName);
            string result = AdbCmdRunner.ExecuteAdbCommand(cmd, true);
            if (!string.IsNullOrEmpty(result))
            {
                string[] infos = result.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (infos.Length == 7)
                {
                    long size = 0;
                    long.TryParse(infos[3], out size);

                    return size;
                }
            }

            return 0;
        }

        public bool PushFile(string source, string target, int timeout)
        {
            // A missing local source returns false without calling adb; both paths are wrapped in
            // double quotes so spaces survive, and success means adb exited with code 0.
            if (File.Exists(source))
            {
                AdbCommand cmd = AdbCmdRunner.FormAdbCommand("push", "\"" + source + "\"", "\"" + target + "\"");
                return AdbCmdRunner.ExecuteAdbCommandReturnExitCode(cmd.WithTimeout(timeout)) == 0;
            }
            else
            {
                return false;
            }
        }

        public bool InstallApk(string apkFileName, int timeout)
        {
            // Success is judged from text only: output containing "fail" in any case is failure,
            // and empty output counts as success. The -r flag replaces an already installed
            // package.
            string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbCommand("install", "-r", "\"" + apkFileName + "\"").WithTimeout(timeout), true);
            return !result.ToLower().Contains("fail");
        }

        public bool StartMainActivity(int timeout)
        {
            // Unlike InstallApk, empty output counts as failure here, as well as any output
            // containing "fail".
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "am", "start -n com.evritra.smarttool/.MainActivity");
            string result = AdbCmdRunner.ExecuteAdbCommand(cmd.WithTimeout(timeout), true);
            bool bSucceed = !string.IsNullOrEmpty(result) && !result.ToLower().Contains("fail");

            return bSucceed;
        }

        public bool UninstallApk(string packageName, int timeout)
        {
            string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbCommand("uninstall", packageName).WithTimeout(timeout), true);
            return !result.ToLower().Contains("fail");
        }

        public bool Reboot2RecoverySys()
        {
            // Sends a broadcast with an action and a string extra to the smart tool receiver; the
            // output is ignored and true is always returned.
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "am", "broadcast -n com.evritra.smarttool/.EvritraSmartToolBroadcastReceiver", "-a com.evritra.smarttool.action.START_UPDATE", "--es inspath /sdcard");
            AdbCmdRunner.ExecuteAdbCommand(cmd, true);

            return true;
        }

        public bool DeleteFile(string filePath)
        {
            // The path is quoted for the device shell; as in InstallApk, only output containing
            // "fail" counts as failure.
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "rm", "\"" + filePath + "\"");
            string result = AdbCmdRunner.ExecuteAdbCommand(cmd, true);
            return !result.ToLower().Contains("fail");
        }

        /// <summary>
        /// Fills Properties from several adb queries in a fixed order. Each Add uses its own key
        /// and the dumpsys loops check ContainsKey first, so Add never meets a key twice within one
        /// snapshot. The whole getprop block is skipped when Prop.Fetch fails.
        /// </summary>
        private void InitializeImple()
        {
            Properties = new Dictionary<string, string>();
            Prop prop = new Prop();

            if (prop.Fetch())
            {
                // Each caller-facing key maps to one system property; a property missing from the
                // getprop output is stored with a null value.
                Properties.Add("serial", prop.GetProp("gsm.serial"));
                Properties.Add("sn1", prop.GetProp("gsm.sn1"));
                Properties.Add("serialno", prop.GetProp("ro.serialno"));
                Properties.Add("psnno", prop.GetProp("ro.psnno"));
                Properties.Add("ota.model", prop.GetProp("ro.product.ota.model"));
                Properties.Add("model", prop.GetProp("ro.product.model"));
                Properties.Add("incremental", prop.GetProp("ro.build.version.incremental"));
                Properties.Add("customer.version", prop.GetProp("ro.build.customer-version"));
                Properties.Add("ro.hardware", prop.GetProp("ro.hardware"));
                Properties.Add("build.date.utc", prop.GetProp("ro.build.date.utc"));
                Properties.Add("brand", prop.GetProp("ro.product.brand"));
                Properties.Add("ShipmentCountry", prop.GetProp("persist.sys.country"));
                Properties.Add("InternalVersion", prop.GetProp("ro.product.sw.internal.version"));
                Properties.Add("AndroidVersion", prop.GetProp("ro.build.version.release"));
                Properties.Add("Manufacturer", prop.GetProp("ro.product.manufacturer"));
            }

            // Only the first line mentioning "Phone Type" and the first mentioning "Device ID" are
            // kept, each as the trimmed text after the first '='. A line without '=' stores the
            // whole trimmed line, because IndexOf gives -1 and Substring then starts at 0.
            string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "dumpsys", "iphonesubinfo"), true);

            using (StringReader reader = new StringReader(result))
            {
                string line = string.Empty;
                while (reader.Peek() != -1)
                {
                    line = reader.ReadLine();
                    if (line.Contains("Phone Type") && !Properties.ContainsKey("phone.type"))
                    {
                        Properties.Add("phone.type", line.Substring(line.IndexOf("=") + 1).Trim());
                    }

                    if (line.Contains("Device ID") && !Properties.ContainsKey("device.id"))
                    {
                        Properties.Add("device.id", line.Substring(line.IndexOf("=") + 1).Trim());
                    }
                }
            }

            // The iphonesubinfo2 output supplies device.imei2 by the same first-match,
            // text-after-'=' rule.
            result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "dumpsys", "iphonesubinfo2"), true);

            using (StringReader reader = new StringReader(result))
            {
                string line = string.Empty;
                while (reader.Peek() != -1)
                {
                    line = reader.ReadLine();
                    if (line.Contains("Device ID") && !Properties.ContainsKey("device.imei2"))
                    {
                        Properties.Add("device.imei2", line.Substring(line.IndexOf("=") + 1).Trim());
                    }
                }
            }

            // Fallback when no Device ID line was found: getprop gsm.imei1 is accepted only if it
            // is exactly 15 characters and parses as a decimal, so 15-digit output is stored and
            // shorter or non-numeric output is dropped.
            if (!Properties.ContainsKey("device.id"))
            {
                string imei = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "getprop", "gsm.imei1"), true);
                if (!string.IsNullOrWhiteSpace(imei))
                {
                    decimal number = 0;
                    if (imei.Length == 15 && decimal.TryParse(imei, out number))
                    {
                        Properties.Add("device.id", imei);
                    }
                }
            }

            // The battery level is -1 when the dumpsys output had no level line.
            BatteryInfo battInfo = Battery.GetBatteryInfo();
            if (battInfo != null)
            {
                Properties.Add("battery.quantity", battInfo.Level.ToString());
            }

            // Storage figures are written with no decimal places, so a value of 1234.6 is stored
            // as "1235".
            StorageInfo storageInfo = Storage.GetStorageInfo();
            Properties.Add("UsedInternalStorage", storageInfo.InternalStorageUsed.ToString("F0"));
            Properties.Add("TotalInternalStorage", storageInfo.InternalStorageTotal.ToString("F0"));
            Properties.Add("FreeInternalStorage", storageInfo.InternalStorageFree.ToString("F0"));
            Properties.Add("InternalStoragePath", storageInfo.InternalStoragePath.ToString());
            Properties.Add("UsedExternalStorage", storageInfo.ExternalStorageUsed.ToString("F0"));
            Properties.Add("TotalExternalStorage", storageInfo.ExternalStorageTotal.ToString("F0"));
            Properties.Add("FreeExternalStorage", storageInfo.ExternalStorageFree.ToString("F0"));
            Properties.Add("ExternalStoragePath", storageInfo.ExternalStoragePath.ToString());

            // Stored through bool.ToString(), so the value is "True" or "False".
            Properties.Add("DeviceRootStatus", GetIsRoot().ToString());
        }

        /// <summary>
        /// Seconds between time and 1970-01-01 passed through the current time zone's ToLocalTime;
        /// the result can be fractional or negative.
        /// </summary>
        private double ConvertDateTimeInt(DateTime time)
        {
            double intResult = 0;
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            intResult = (time - startTime).TotalSeconds;
            return intResult;
        }

        /// <summary>
        /// Adds utc seconds to the same local-converted epoch as ConvertDateTimeInt, then adds 8
        /// more hours. Feeding ConvertDateTimeInt's result back in therefore yields a time 8 hours
        /// after the original.
        /// </summary>
        private DateTime ConvertIntDatetime(double utc)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            startTime = startTime.AddSeconds(utc);
            startTime = startTime.AddHours(8.0);
            return startTime;
        }

        public string GetFileInfo(string filepath)
        {
            // The whole "ls -l path" text is passed as one argument and the raw output is
            // returned; GetIsRoot reads the permission string from it.
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "ls -l " + filepath);
            string result = AdbCmdRunner.ExecuteAdbCommand(cmd, true);
            return result;
        }

        public string TryExecuteSU(string suPath)
        {
            // Runs the given su binary with -c pwd; GetIsRoot treats output of exactly "/" as
            // proof that su ran.
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, suPath, "-c", "\"pwd\"");
            string result = AdbCmdRunner.ExecuteAdbCommand(cmd, true);

            return result;
        }

        public string GetDeviceInfoReaderVersionCode()
        {
            try
            {
                // Takes the first line containing versionCode and returns the trimmed text between
                // its first '=' and "targetSdk", so "versionCode=42 targetSdk=28" gives "42". No
                // such line gives "0". A line without targetSdk makes Substring throw, and the
                // catch also turns that into "0".
                string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "dumpsys", "package", "com.evritra.st.deviceinforeader"), true);
                using (StringReader reader = new StringReader(result))
                {
                    string line = string.Empty;
                    while (reader.Peek() != -1)
                    {
                        line = reader.ReadLine();
                        if (line.Contains("versionCode"))
                        {
                            return line.Substring(line.IndexOf("=") + 1, line.IndexOf("targetSdk") - line.IndexOf("=") - 1).Trim();
                        }
                    }
                }

                return "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 打开apk并占用12086端口
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool StartDeviceInfoReaderService(int port)
        {
            // Runs four steps in order: start the reader activity, broadcast STOP_SERVICE, forward
            // the given local TCP port to device port 12086, then broadcast START_SERVICE. It
            // returns false at the first failing step and leaves the earlier steps in effect. The
            // service is therefore started again only after the forward exists. Start and end
            // times go to the console.
            DateTime time = DateTime.Now;
            Console.WriteLine(time.ToString("yyyy-MM-dd HH:mm:ss"));
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "am", "start -n com.evritra.st.deviceinforeader/.Main2Activity");
            string strResult = AdbCmdRunner.ExecuteAdbCommand(cmd, true);
            bool bSucceed = !string.IsNullOrEmpty(strResult) && !strResult.ToLower().Contains("fail");

            if (!bSucceed)
                return false;
            else
            {
                cmd = AdbCmdRunner.FormAdbShellCommand(false, "am", "broadcast -n com.evritra.st.deviceinforeader/.EvritraSmartToolBroadcastReceiver -a com.evritra.st.deviceinforeader.action.STOP_SERVICE");
                strResult = AdbCmdRunner.ExecuteAdbCommand(cmd, true);
                bSucceed = !string.IsNullOrEmpty(strResult) && !strResult.ToLower().Contains("fail");
                if (!bSucceed)
                {
                    return false;
                }
                else
                {
                    Thread.Sleep(500);

                    cmd = AdbCmdRunner.FormAdbCommand("forward tcp:" + port + " tcp:12086");
                    strResult = AdbCmdRunner.ExecuteAdbCommand(cmd, true);
                    // Unlike the am steps, empty output passes here; only text containing "fail"
                    // is failure.
                    bSucceed = !strResult.ToLower().Contains("fail");

                    if (!bSucceed)
                        return false;
                    else
                    {
                        cmd = AdbCmdRunner.FormAdbShellCommand(false, "am", "broadcast -n com.evritra.st.deviceinforeader/.EvritraSmartToolBroadcastReceiver -a com.evritra.st.deviceinforeader.action.START_SERVICE");
                        strResult = AdbCmdRunner.ExecuteAdbCommand(cmd, true);
                        bSucceed = !string.IsNullOrEmpty(strResult) && !strResult.ToLower().Contains("fail");

                        if (!bSucceed)
                            return false;

                        Thread.Sleep(500);
                    }
                }
            }

            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            return true;
        }

        /// <summary>
        /// 关闭apk并取消12086端口占用
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool StopDeviceInfoReaderService(int port)
        {
            // Broadcasts STOP_SERVICE, then removes the forward for the given local port; both
            // outputs are ignored and true is always returned.
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "am", "broadcast -n com.evritra.st.deviceinforeader/.EvritraSmartToolBroadcastReceiver -a com.evritra.st.deviceinforeader.action.STOP_SERVICE");
            string strResult = AdbCmdRunner.ExecuteAdbCommand(cmd, true);

            cmd = AdbCmdRunner.FormAdbCommand("forward --remove tcp:" + port);
            strResult = AdbCmdRunner.ExecuteAdbCommand(cmd, true);

            return true;
        }

        public bool SendCITTestCommand()
        {
            AdbCommand cmd;
            // If the screen reads as off, including when no status line is found, key event 26
            // (the Android power key) is sent first.
            if (!CheckDeviceScreenIsOn())
            {
                cmd = AdbCmdRunner.FormAdbShellCommand(false, "input keyevent 26");
                AdbCmdRunner.ExecuteAdbCommand(cmd, true);
                System.Diagnostics.Debug.WriteLine("************************************* in :");
            }

            // Passes the encoded string argument to service call phone 1; the output is ignored
            // and true is always returned.
            cmd = AdbCmdRunner.FormAdbShellCommand(false, "service call phone 1 s16", "%23%23%23%231111%23");
            AdbCmdRunner.ExecuteAdbCommand(cmd, true);

            return true;
        }

        /// <summary>
        /// check screen is on OR off
        /// </summary>
        /// <returns></returns>
        public bool CheckDeviceScreenIsOn()
        {
            // Scans dumpsys power for the first non-empty line containing "display power" or
            // "mscreenon" (case-insensitive) with an '='. Its trimmed, lowercased value "on" or
            // "true" means on, and anything else means off. Output with neither kind of line
            // returns false.
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "dumpsys power");
            string strResult = AdbCmdRunner.ExecuteAdbCommand(cmd, true);
            using (StringReader reader = new StringReader(strResult))
            {
                string strLineContent = string.Empty;
                while (reader.Peek() != -1)
                {
                    strLineContent = reader.ReadLine();
                    if (!string.IsNullOrEmpty(strLineContent))
                    {
                        if (strLineContent.ToLower().Contains("display power") && strLineContent.IndexOf("=") != -1)
                        {
                            string strPowerStatus = strLineContent.Substring(strLineContent.IndexOf("=") + 1).Trim().ToLower();
                            System.Diagnostics.Debug.WriteLine("*************************************:" + strPowerStatus);

                            if (strPowerStatus.Equals("on") || strPowerStatus.Equals("true"))
                                return true;
                            else
                                return false;
                        }

                        else if (strLineContent.ToLower().Contains("mscreenon") && strLineContent.IndexOf("=") != -1)
                        {
                            string szPowerOn = strLineContent.Substring(strLineContent.IndexOf("=") + 1).Trim().ToLower();
                            System.Diagnostics.Debug.WriteLine("*************************************:" + szPowerOn);

                            if (szPowerOn.Equals("on") || szPowerOn.Equals("true"))
                                return true;
                            else
                                return false;

                        }
                    }
                }
            }

            return false;
        }

        public string GetCitTestResultData()
        {
            AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "cat", "/data/faclog/NormalTestLog.txt");
            // Returns the raw text of the log file, passing false as the runner's second argument,
            // unlike most calls in this class.
            string strResult = AdbCmdRunner.ExecuteAdbCommand(cmd, false);
            return strResult;
        }

        /// <summary>
        /// Checks each listed directory in turn for an su binary. In ls -l output such as
        /// "-rwxr-xr-x", characters 3, 6 and 9 are the owner, group and other execute slots, and
        /// each must be x, s or t. The output must also end with "su". Only then is that su run,
        /// and the first one that prints exactly "/" for pwd makes the method return true.
        /// </summary>
        private bool GetIsRoot()
        {
            string[] paths = { "/sbin/", "/system/bin/", "/system/xbin/", "/data/local/xbin/", "/data/local/bin/", "/system/sd/xbin/", "/system/bin/failsafe/", "/data/local/" };
            string exeFile;
            foreach (string path in paths)
            {
                exeFile = GetFileInfo(path + "su");
                if (!string.IsNullOrEmpty(exeFile) && exeFile.EndsWith("su") && exeFile.Substring(3, 1) != null)
                {
                    if (exeFile.Substring(3, 1).Equals("x") || exeFile.Substring(3, 1).Equals("s") || exeFile.Substring(3, 1).Equals("t"))
                    {

                        if (exeFile.Substring(6, 1) != null)
                        {
                            if (exeFile.Substring(6, 1).Equals("x") || exeFile.Substring(6, 1).Equals("s") || exeFile.Substring(6, 1).Equals("t"))
                            {
                                if (exeFile.Substring(9, 1) != null)
                                {
                                    if (exeFile.Substring(9, 1).Equals("x") || exeFile.Substring(9, 1).Equals("s") || exeFile.Substring(9, 1).Equals("t"))
                                    {
                                        string result = TryExecuteSU(path + "su");


                                        if (!string.IsNullOrEmpty(result) && result.Equals("/"))
                                            return true;
                                        else
                                            continue;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
