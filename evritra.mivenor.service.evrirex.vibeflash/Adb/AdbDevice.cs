/*
 * Wraps one Android device reached through adb: each method builds an adb or adb shell command
 * with AdbCmdRunner, runs it and turns the text output or exit code into a bool, number or string.
 * TakeSnapShot fills Properties from getprop values read through Prop, from dumpsys iphonesubinfo,
 * Battery and Storage, and from a probe for su binaries. GetProperty only reads that dictionary,
 * so a snapshot must come first. Several methods count any output without the word "fail" as
 * success. StartDeviceInfoReaderService and StopDeviceInfoReaderService bracket the adb port
 * forward that DeviceInfoReader talks through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using evritra.mivenor.service.framework.devicelistener.AdbAdptor;

namespace evritra.mivenor.service.evrirex.vibeflash.Adb
{
    public class AdbDevice
    {
        /// <summary>
        /// Null until TakeSnapShot runs. Each snapshot replaces it with a new dictionary, and
        /// values copied from Prop can be null for properties the device did not report.
        /// </summary>
        public Dictionary<string, string> Properties;

        /// <summary>
        /// Returns string.Empty for a key the snapshot did not add, but returns a stored null for a
        /// getprop value that was missing. Throws if no snapshot has been taken, because Properties
        /// is still null.
        /// </summary>
        public string GetProperty(string PropertyName)
        {
            if (this.Properties.ContainsKey(PropertyName))
            {
                return this.Properties[PropertyName];
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs every adb query again and assigns a new dictionary, so a caller still holding the
        /// old Properties reference keeps the old values.
        /// </summary>
        public void TakeSnapShot()
        {
            InitializeImple();
        }

        /// <summary>
        /// Runs ls -l on the device path. The size is read from the fourth field only when the
        /// output splits on spaces into exactly seven fields. Any other field count, empty output
        /// or an unparsable size gives 0, so 0 does not tell a missing file from an empty one.
        /// </summary>
        public long GetFileSize(string fileName)
        {
            string fileInfo = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "ls", "-l", fileName), true);
            if(!string.IsNullOrEmpty(fileInfo))
            {
                string[] fi = fileInfo.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if(fi.Length == 7)
                {
                    long fiLength = 0;
                    long.TryParse(fi[3], out fiLength);
                    return fiLength;
                }
            }
            return 0;
        }

        public bool PushFile(string source, string target, int timeout)
        {
            bool isPushFile = false;
            // The local file is checked first, so no adb call is made for a missing source.
            // Success means adb exited with code 0, and both paths are quoted so that spaces
            // survive.
            if (File.Exists(source))
            {
                int code = AdbCmdRunner.ExecuteAdbCommandReturnExitCode(AdbCmdRunner.FormAdbCommand("push", "\"" + source + "\"", "\"" + target + "\"").WithTimeout(timeout));
                if (code == 0)
                {
                    isPushFile = true;
                }
            }
            return isPushFile;
        }

        public bool InstallApk(string apkFileName, int timeout)
        {
            bool isInstall = false;
            // Success is judged only by the absence of "fail" in the lower-cased output, so empty
            // output counts as installed. The -r flag asks adb to replace an existing install.
            string baseResult = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbCommand("install", "-r", "\"" + apkFileName + "\"").WithTimeout(timeout), true);
            string result = baseResult.ToLower();
            if(!result.Contains("fail"))
            {
                isInstall = true;
            }
            return isInstall;
        }

        public bool StartMainActivity(int timeout)
        {
            bool issuccess = false;
            string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "am", "start -n com.evritra.smarttool/.MainActivity").WithTimeout(timeout), true);
            // Unlike InstallApk, empty output counts as failure here, as well as any output that
            // contains "fail".
            if (!string.IsNullOrEmpty(result) && !result.ToLower().Contains("fail"))
            {
                issuccess = true;
            }
            return issuccess;
        }

        public bool UninstallApk(string packageName, int timeout)
        {
            bool isUninstall = false;
            // Same rule as InstallApk: any output that does not contain "fail", including empty
            // output, is reported as uninstalled.
            string baseResult = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbCommand("uninstall", packageName).WithTimeout(timeout), true);
            string result = baseResult.ToLower();
            if(!result.Contains("fail"))
            {
                isUninstall = true;
            }
            return isUninstall;
        }

        public bool Reboot2RecoverySys()
        {
            // Sends the START_UPDATE broadcast with an inspath extra of /sdcard to the app's
            // broadcast receiver. The output is ignored and the method always returns true.
            AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "am", "broadcast -n com.evritra.smarttool/.EvritraSmartToolBroadcastReceiver",
                                                                        "-a com.evritra.smarttool.action.START_UPDATE",
                                                                        "--es inspath /sdcard"), true);
            return true;
        }

        public bool DeleteFile(string filePath) 
        {
            // The path is quoted. The result is false only when the lower-cased shell output
            // contains "fail".
            if (AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "rm", "\"" + filePath + "\""), true).ToLower().Contains("fail"))
                return false;
            return true;
        }

        private void InitializeImple()
        {
            // A fresh dictionary is made each time, so the Add calls below cannot collide with
            // keys from an earlier snapshot. Within one run every key must still be added only
            // once, because Add throws on a duplicate.
            Properties = new Dictionary<string, string>();
            Prop prop = new Prop();
            // When getprop cannot be read, these sixteen keys are left out entirely rather than
            // added with empty values.
            if (prop.Fetch())
            {
                Properties.Add("serial", prop.GetProp("gsm.serial"));
                Properties.Add("sn1", prop.GetProp("gsm.sn1"));
                Properties.Add("serialno", prop.GetProp("ro.serialno"));
                Properties.Add("psnno", prop.GetProp("ro.psnno"));
                Properties.Add("ota.model", prop.GetProp("ro.product.ota.model"));
                Properties.Add("model", prop.GetProp("ro.product.model"));
                Properties.Add("incremental", prop.GetProp("ro.build.version.incremental"));
                Properties.Add("customer.version", prop.GetProp("ro.build.customer-version"));//国家码
                Properties.Add("ro.hardware", prop.GetProp("ro.hardware"));
                Properties.Add("build.date.utc", prop.GetProp("ro.build.date.utc"));
                Properties.Add("brand", prop.GetProp("ro.product.brand"));
                Properties.Add("ShipmentCountry", prop.GetProp("persist.sys.country"));//装运国家
                Properties.Add("InternalVersion", prop.GetProp("ro.product.sw.internal.version"));//内部版本号
                Properties.Add("AndroidVersion", prop.GetProp("ro.build.version.release"));
                Properties.Add("Manufacturer", prop.GetProp("ro.product.manufacturer"));
                Properties.Add("ro.build.display.id", prop.GetProp("ro.build.display.id"));
            }
            // Only the first Phone Type line and the first Device ID line are kept. The value is
            // the text after the first '='. A line without '=' keeps the whole trimmed line,
            // because IndexOf returns -1 and the substring then starts at 0.
            using (StringReader sr = new StringReader(AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "dumpsys", "iphonesubinfo"), true)))
            {
                string line = string.Empty;
                while (sr.Peek() != -1)
                {
                    line = sr.ReadLine();
                    if (line.Contains("Phone Type"))
                    {
                        if (!Properties.ContainsKey("phone.type"))
                            Properties.Add("phone.type", line.Substring(line.IndexOf("=") + 1).Trim());
                    }
                    if (line.Contains("Device ID"))
                    {
                        if (!Properties.ContainsKey("device.id"))
                            Properties.Add("device.id", line.Substring(line.IndexOf("=") + 1).Trim());
                    }
                }
            }

            // Fallback when dumpsys gave no Device ID. The raw getprop gsm.imei1 output is
            // accepted only if it is exactly 15 characters long, with no trimming, and parses as a
            // decimal; for example, 123456789012345 passes.
            if (!Properties.ContainsKey("device.id"))
            {
                string imeiResult = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "getprop", "gsm.imei1"), true);
                if (!string.IsNullOrWhiteSpace(imeiResult))
                {
                    decimal decimalValue;
                    if (imeiResult.Length == 15 && decimal.TryParse(imeiResult, out decimalValue))
                    {
                        Properties.Add("device.id", imeiResult);
                    }
                }
            }

            // battery.quantity holds the parsed level, which is -1 when dumpsys battery had no
            // usable level line.
            BatteryInfo bi = Battery.GetBatteryInfo();
            if(bi != null)
            {
                Properties.Add("battery.quantity", bi.Level.ToString());
            }

            //已用内部存储空间，总内部存储空间，可用内部存储空间，已用外部存储空间，总外部存储空间，可用外部存储空间
            StorageInfo si = Storage.GetStorageInfo();
            // Each storage figure is stored as text from ToString, so readers of Properties must
            // parse it back into a number.
            Properties.Add("UsedInternalStorage", si.InternalStorageUsed.ToString());
            Properties.Add("TotalInternalStorage", si.InternalStorageTotal.ToString());
            Properties.Add("FreeInternalStorage", si.InternalStorageFree.ToString());
            Properties.Add("InternalStoragePath", si.InternalStoragePath.ToString());


            Properties.Add("UsedExternalStorage", si.ExternalStorageUsed.ToString());
            Properties.Add("TotalExternalStorage", si.ExternalStorageTotal.ToString());
            Properties.Add("FreeExternalStorage", si.ExternalStorageFree.ToString());
            Properties.Add("ExternalStoragePath", si.ExternalStoragePath.ToString());

            // Stored as "True" or "False". Computing it can run up to two adb shell commands per
            // candidate su path.
            Properties.Add("DeviceRootStatus", GetIsRoot().ToString());
        }

        /// <summary>
        /// 将c# DateTime时间格式转换为Unix时间戳格式
        /// </summary>
        /// <param name="time">时间</param>
        /// <returns>double</returns>
        private double ConvertDateTimeInt(DateTime time)
        {
            // Gives the seconds between the given time and the Unix epoch as seen in local time,
            // so the result depends on the machine's time zone.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            double t = (time - startTime).TotalSeconds;
            return t;
        }

        /// <summary>
        /// 时间戳转为C#格式时间
        /// </summary>
        /// <param name="utc">1398230400</param>
        private DateTime ConvertIntDatetime(double utc)
        {
            // Returns the local-time epoch plus the given seconds plus a fixed eight hours. On a
            // machine set to UTC, an input of 0 returns the epoch shifted by eight hours.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            startTime = startTime.AddSeconds(utc);
            startTime = startTime.AddHours(8);
            return startTime;
        }

        public string GetFileInfo(string filepath)
        {
            // The path is joined into the ls -l argument without quotes. GetIsRoot reads the
            // permission string from this output.
            return AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "ls -l " + filepath), true);
        }
        public string TryExecuteSU(string suPath)
        {
            // Runs the given su binary with -c "pwd". GetIsRoot treats an output of exactly "/" as
            // a working su.
            return AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, suPath, "-c", "\"pwd\""), true);
        }

        public string GetDeviceInfoReaderVersionCode()
        {
            try
            {
                // Returns the text between the first '=' and "targetSdk" on the first line
                // containing versionCode, so "versionCode=3 targetSdk=28" gives "3". A missing
                // package or line gives "0". A line without "targetSdk" makes Substring throw, and
                // the catch also turns that into "0".
                using (StringReader sr = new StringReader(AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "dumpsys", "package", "com.evritra.st.deviceinforeader"), true)))
                {
                    string line = string.Empty;
                    while (sr.Peek() != -1)
                    {
                        line = sr.ReadLine();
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

        public bool StartDeviceInfoReaderService(int port)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            //First exit reader daemon
            string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "am", "broadcast -n com.evritra.st.deviceinforeader/.EvritraSmartToolBroadcastReceiver -a com.evritra.st.deviceinforeader.action.STOP_SERVICE"), true);
            // Any running reader service is stopped first. Empty output, or output containing
            // "fail", aborts before any port forward is made.
            if (string.IsNullOrEmpty(result) || result.ToLower().Contains("fail"))
            {
                return false;
            }
            System.Threading.Thread.Sleep(500);


            result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbCommand("forward tcp:" + port + " tcp:12086"),
                                                                                        true);
            if (result.ToLower().Contains("fail"))
            {
                return false;
            }

            // The service is started only after the forward exists. If this step returns false,
            // the forward stays in place until StopDeviceInfoReaderService removes it.
            result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "am", "broadcast -n com.evritra.st.deviceinforeader/.EvritraSmartToolBroadcastReceiver -a com.evritra.st.deviceinforeader.action.START_SERVICE"), true);
            if (string.IsNullOrEmpty(result) || result.ToLower().Contains("fail"))
            {
                return false;
            }
            System.Threading.Thread.Sleep(500);
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return true;
        }

        public bool StopDeviceInfoReaderService(int port)
        {
            // Both outputs are ignored, so this always returns true, and the forward is removed
            // even if the stop broadcast had no effect.
            AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "am", "broadcast -n com.evritra.st.deviceinforeader/.EvritraSmartToolBroadcastReceiver -a com.evritra.st.deviceinforeader.action.STOP_SERVICE"), true);
            AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbCommand("forward --remove tcp:" + port), true);
            return true;
        }

        public bool SendCITTestCommand()
        {
            // When the screen is not reported as on, key event 26 (the power key) is sent first.
            // The command after it runs whether or not that woke the screen.
            if (!CheckDeviceScreenIsOn())
            {
                AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "input keyevent 26"), true);
                System.Diagnostics.Debug.WriteLine("************************************* in :");
            }
            // Passes a fixed string argument to phone service call 1 and always returns true
            // without checking the output.
            AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "service call phone 1 s16", "%23%23%23%231111%23"), true);
            return true;
        }
        public bool CheckDeviceScreenIsOn()
        {
            // The first line that mentions "display power" or "mScreenOn" (case-insensitive) and
            // contains '=' decides the result. The trimmed value after the '=' must be "on" or
            // "true", so "Display Power: state=ON" gives true. If no such line exists, the result
            // is false.
            using (StringReader sr = new StringReader(AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "dumpsys power"), true)))
            {
                string line = string.Empty;
                while (sr.Peek() != -1)
                {
                    line = sr.ReadLine();
                    if (!string.IsNullOrEmpty(line))
                    {
                        if (line.ToLower().Contains("display power") && line.IndexOf("=") != -1)
                        {
                            string str = line.Substring((line.IndexOf("=") + 1)).Trim().ToLower();
                            System.Diagnostics.Debug.WriteLine("*************************************:" + str);
                            if (str.Equals("on") || str.Equals("true"))
                                return true;
                            return false;
                        }
                        else if (line.ToLower().Contains("mscreenon") && line.IndexOf("=") != -1)
                        {
                            string str = line.Substring((line.IndexOf("=") + 1)).Trim().ToLower();
                            System.Diagnostics.Debug.WriteLine("*************************************:" + str);
                            if (str.Equals("on") || str.Equals("true"))
                                return true;
                            return false;
                        }

                    }
                }
            }
            return false;
        }

        public string GetCitTestResultData()
        {
            // Reads a fixed factory log file on the device and returns its raw text.
            return AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "cat", "/data/faclog/NormalTestLog.txt"), false);
        }

        private bool GetIsRoot()
        {
            // Candidate directories are probed in order. The first su binary that passes both
            // checks below ends the search.
            string[] paths = { "/sbin/", "/system/bin/", "/system/xbin/", "/data/local/xbin/", "/data/local/bin/", "/system/sd/xbin/", "/system/bin/failsafe/", "/data/local/" };
            string executeInfo;
            for (int i = 0; i < paths.Length; i++)
            {
                executeInfo = GetFileInfo(paths[i] + "su");
                // The ls -l line must end in "su" and have x, s or t at indexes 3, 6 and 9. These
                // are the execute slots for owner, group and others in a mode string such as
                // "-rwsr-xr-x", which passes with s, x and x.
                if (!string.IsNullOrEmpty(executeInfo) &&
                    executeInfo.EndsWith("su") &&
                    executeInfo.Substring(3, 1) != null &&
                    (executeInfo.Substring(3, 1).Equals("x") || executeInfo.Substring(3, 1).Equals("s") || executeInfo.Substring(3, 1).Equals("t")) &&
                    executeInfo.Substring(6, 1) != null &&
                    (executeInfo.Substring(6, 1).Equals("x") || executeInfo.Substring(6, 1).Equals("s") || executeInfo.Substring(6, 1).Equals("t")) &&
                    executeInfo.Substring(9, 1) != null &&
                    (executeInfo.Substring(9, 1).Equals("x") || executeInfo.Substring(9, 1).Equals("s") || executeInfo.Substring(9, 1).Equals("t")))
                {
                    // Execute bits alone are not enough: the binary must also run pwd and print
                    // exactly "/".
                    string trySUInfo = TryExecuteSU(paths[i] + "su");
                    if (!string.IsNullOrEmpty(trySUInfo) && trySUInfo.Equals("/"))
                        return true;
                }
            }
            return false;
        }

    }
}
