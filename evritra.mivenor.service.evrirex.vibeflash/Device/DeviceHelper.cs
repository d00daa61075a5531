/*
 * Reads storage partition sizes from an Android device over adb and supplies a device ID. Callers
 * share one lazily built instance. get_internal_storage resolves /sdcard through any chain of
 * symbolic links, then get_storage_size parses the `df` output. It accepts a row only when that
 * row's total matches the internal storage the current device reports, as formatted by
 * getInternalStorageSize and compared by compareValue. get_external_storage scans the same `df`
 * output for a /sdcard1 row. On success, both fill a DeviceStorageInfo, compute a used-to-total
 * ratio through format_space_size, and remove update.zip from the chosen path.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using evritra.mivenor.service.common.log;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.evrirex.vibeflash.Adb;
using evritra.mivenor.service.evrirex.vibeflash.Business;

namespace evritra.mivenor.service.evrirex.vibeflash.Device
{
    public class DeviceHelper
    {
        /// <summary>
        /// Resolved against the application's base directory, not the current working directory.
        /// </summary>
        private const string CONST_DEVICEID_FILE_PATH = "conf\\device_id.txt";
        private static DeviceHelper m_Instance;
        private static object locker = new object();

        public static DeviceHelper Instance
        {
            get
            {
                // The second null check inside the lock keeps two threads that both passed the
                // first check from building two instances.
                if (m_Instance == null)
                    lock (locker)
                    {
                        if (m_Instance == null)
                            m_Instance = new DeviceHelper();
                    }
                return m_Instance;
            }
        }

        /// <summary>
        /// Rereads the file on every call. When the file is absent or holds only whitespace, a new
        /// 15-letter random string is returned each time.
        /// </summary>
        public string GetDeviceID()
        {
            string file_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONST_DEVICEID_FILE_PATH);
            string randomStr = String.Empty;
            if (File.Exists(file_path))
            {
                randomStr = File.ReadAllText(file_path);
            }
            if (randomStr.Trim() == null || randomStr.Trim().Length == 0)
            {
                randomStr = GetRandomStr(15);
            }
            return randomStr;
        }


        /// <summary>
        /// Sets the path to the resolved /sdcard target for matching against df rows. On success it
        /// puts back "/sdcard" before deleting update.zip there. Returns false when no df row was
        /// accepted.
        /// </summary>
        public bool get_internal_storage(DeviceStorageInfo info)
        {
            info.inst = "/sdcard";
            info.path = get_link_path("/sdcard");

            get_storage_size(info);
            if (!String.IsNullOrEmpty(info.total))
            {
                info.path = "/sdcard";
                AdbCmdRunner.ExecuteAdbCommandNoReturn(AdbCmdRunner.AdbShellCommand("rm /sdcard/update.zip"));
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the first df row whose first column contains "/sdcard1", has at least four columns
        /// and is not a prefix of the resolved /sdcard path. For a row "/storage/sdcard1 7.4G 1.2G
        /// 6.2G 4096", total is 7.4G, used 1.2G and free 6.2G.
        /// </summary>
        public bool get_external_storage(DeviceStorageInfo info)
        {
            info.inst = "/sdcard1";
            string sdcard_path = get_link_path("/sdcard");
            string df_info = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.AdbShellCommand(" df  "), true);
            // Rows are split on CRLF only, and columns on runs of spaces.
            string[] partition_list = df_info.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            int sdcard_leng = sdcard_path.Length;
            int leng = 0;
            for (int i = 0; i < partition_list.Length; i++)
            {
                string[] lines = Regex.Split(partition_list[i], " +");
                leng = lines[0].Length;

                if (leng > sdcard_leng || !lines[0].Substring(0, leng).Equals(sdcard_path.Substring(0, leng)))
                {
                    if (lines[0].Contains(info.inst) && lines.Length >= 4)
                    {
                        info.path = lines[0].Trim();
                        info.partition = lines[0];
                        info.total = lines[1];
                        info.used = lines[2];
                        info.free = lines[3];

                        try
                        {
                            // The ratio is a fraction between 0 and 1, rounded to two places. For
                            // example, 1.2G used of 7.4G gives 0.16.
                            info.percent = Math.Round((double)format_space_size(info.used) / (double)format_space_size(info.total), 2);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.get_storage_size: Get Free Space Percent Exception", ex);
                            info.percent = 0;
                        }

                        AdbCmdRunner.ExecuteAdbCommandNoReturn(AdbCmdRunner.AdbShellCommand(String.Format("rm {0}/update.zip", info.path)));
                        return !String.IsNullOrEmpty(info.total);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false when the device reports no internal and no external total. Otherwise it
        /// requires the chosen side's free space to be strictly greater than the ROM download size;
        /// the float values are truncated to whole bytes first.
        /// </summary>
        public bool check_storage_ex(DeviceInfo device, bool IsInternalPath)
        {
            long intstorage = (long)device.Device.TotalInternalStorage;
            long freeintstorage = (long)device.Device.FreeInternalStorage;
            long extstorage = (long)device.Device.TotalExternalStorage;
            long freeextstorage = (long)device.Device.FreeExternalStorage;
            if (intstorage == 0 && extstorage == 0)
            {
                return false;
            }
            if (IsInternalPath)
            {
                if (freeintstorage > device.CurrentRom.downloadFileSize)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (freeextstorage > device.CurrentRom.downloadFileSize)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Follows a chain of symbolic links until one no longer resolves, and returns the last
        /// target found, or the path itself when it is no link.
        /// </summary>
        private string get_link_path(string path)
        {
            string path1 = path;
            string path2 = read_link_path(path1);
            while (path2.Length > 0)
            {
                path1 = path2;
                path2 = read_link_path(path1);
            }
            return path1;
        }
        /// <summary>
        /// Expects ls -l output for a link as permissions, owner, group, date, time, name, "-&gt;",
        /// target. The target is returned only when "/" plus the name ends the requested path;
        /// anything else yields an empty string, which stops get_link_path.
        /// </summary>
        private string read_link_path(string path)
        {
            string cmdRet = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.AdbShellCommand(String.Format("ls -l {0}", path)), true);
            if (!String.IsNullOrEmpty(cmdRet))
            {
                cmdRet = cmdRet.Trim();
            }
            else
            {
                return String.Empty;
            }

            string[] lines = cmdRet.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] words = Regex.Split(lines[0], " +");

            if (words.Length > 7 && words[6] == "->")
            {
                string str = "/" + words[5];
                if (str.Equals(path.Substring(path.Length - str.Length)))
                {
                    return words[7].Trim();
                }
            }
            return "";
        }
        /// <summary>
        /// Flag 0 formats total internal storage and 1 formats used. Any other flag leaves 0. The
        /// result matches df's short form so compareValue can compare the two.
        /// </summary>
        public string getInternalStorageSize(int flag)
        {
            // Any exception, such as an unset current device, yields an empty string, which
            // compareValue then treats as no match.
            try
            {
                var device = evritra.mivenor.service.evrirex.vibeflash.Business.ApplicationClass.Instance.FlashOperateCommand.CurrentDevice.Device;
                if (device == null)
                    return string.Empty;
                float total = 0f;
                switch (flag)
                {
                    case 0:
                        total = device.TotalInternalStorage;
                        break;
                    case 1:
                        total = device.UsedInternalStorage;
                        break;
                    default:
                        break;
                }
                int meg = 0;
                double number = 2.0;

                // Divides by rising powers of 1024 until the quotient drops below 1. For 5 GiB
                // the loop stops at 1024^4, so meg becomes 3 and number ends as 5, giving
                // "5.0G".
                while (number >= 1)
                {
                    double divisor = 1;
                    for (int i = 0; i <= meg; i++)
                    {
                        divisor *= 1024;
                    }

                    number = total / divisor;
                    meg++;
                }

                // The loop counts one unit too far. Stepping meg back and multiplying the last
                // quotient, which is below 1, by 1024 recovers the value in the largest unit it
                // reached. Totals under 1024 bytes, including 0, leave meg at 0 and reach the
                // final branch.
                meg = meg - 1;
                number = number * 1024;  //根据计算的结果，将字节转换为合适的单位
                if (meg == 1)
                {
                    return Math.Round(number, 2).ToString("F1") + "Kb";
                }
                else if (meg == 2)
                {
                    return Math.Round(number, 2).ToString("F1") + "M";
                }
                else if (meg == 3)
                {
                    return Math.Round(number, 2).ToString("F1") + "G";
                }
                else if (meg == 4)
                {
                    return Math.Round(number, 2).ToString("F1") + "T";
                }
                else
                {
                    return "TOO BIG";
                }
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Drops the final character, the unit letter, of both strings and compares only the
        /// numbers. "5.0G" and "5.0G" match. A string that is empty or not numeric throws inside
        /// the try and returns false.
        /// </summary>
        private bool compareValue(string str1, string str2)
        {
            try
            {
                string value1 = str1.Remove(str1.Length - 1);
                string value2 = str2.Remove(str2.Length - 1);
                double v1 = double.Parse(value1);
                double v2 = double.Parse(value2);
                if (v1 == v2)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// A row qualifies when its first column is a prefix of info.path or is "/dev/fuse", it has
        /// at least four columns, and its total equals the device's formatted internal total. With
        /// path "/storage/emulated/legacy", the row "/storage/emulated 25.0G 3.1G 21.9G 4096"
        /// qualifies if the device reports 25.0G.
        /// </summary>
        private bool get_storage_size(DeviceStorageInfo info)
        {
            string df_info = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.AdbShellCommand(" df  "), true);
            string[] partition_list = df_info.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            int path_len = info.path.Length;
            int leng = 0;

            for (int i = 0; i < partition_list.Length; i++)
            {
                string[] lines = Regex.Split(partition_list[i], " +");
                leng = lines[0].Length;

                // This skip also keeps the Substring on info.path within range.
                if (leng > path_len)
                {
                    continue;
                }

                if (lines.Length < 4)
                {
                    continue;
                }

                if (lines[0].Substring(0, leng).Equals(info.path.Substring(0, leng)) || lines[0] == "/dev/fuse")
                {
                    if (compareValue(getInternalStorageSize(0), lines[1]))
                    {
                        info.partition = lines[0];
                        info.total = lines[1];
                        info.used = lines[2];
                        info.free = lines[3];

                        try
                        {
                            info.percent = Math.Round((double)format_space_size(info.used) / (double)format_space_size(info.total), 2);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.get_storage_size: Get Free Space Percent Exception", ex);
                            info.percent = 0;
                        }

                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Converts df sizes to bytes, reading a comma as a decimal point. "1,5M" becomes 1.5 ×
        /// 1048576 = 1572864. Text without a unit letter does not match the pattern and gives 0.
        /// Letters other than K, M or G return the bare number.
        /// </summary>
        private long format_space_size(string str)
        {
            if (str == null || String.IsNullOrEmpty(str.Trim()))
            {
                return 0;
            }

            Match match = Regex.Match(str.Trim().Replace(',', '.'), @"^(?<value>[\d.]+)\s*(?<unit>[A-Za-z]).*$");
            string value = match.Groups["value"].Value;
            char unit = match.Groups["unit"].Value.FirstOrDefault();

            double size = 0;
            double.TryParse(value, out size);

            if (unit == 'K' || unit == 'k')
            {
                return (long)(size * 1024);
            }
            else if (unit == 'M' || unit == 'm')
            {
                return (long)(size * 1024 * 1024);
            }
            else if (unit == 'G' || unit == 'g')
            {
                return (long)(size * 1024 * 1024 * 1024);
            }
            return (long)size;
        }
        /// <summary>
        /// Builds count uppercase letters from A to Z; GetDeviceID asks for 15.
        /// </summary>
        private string GetRandomStr(Int32 count)
        {
            //声明一个整型和字符串，i用来存储随机产生的字符的ASCII值，code用来存储生成的随机字符串
            int i;
            string randomCode = String.Empty;

            //实例化随机对象
            Random random = new Random();

            for (int j = 0; j < count; j++)
            {
                //产生一个随机数
                i = random.Next() % 26;
                //把随机数与A的ASCII值相加，在ASCII中找到对应的字符
                i += 65;
                //添加到字符串变量
                randomCode += ((char)i).ToString();
            }

            return randomCode;
        }
    }
}
