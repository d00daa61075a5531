/*
 * Reads the device's battery state from dumpsys battery and maps it into BatteryInfo.
 * GetBatteryInfo first cuts the output down to the section that starts at the "Current Battery
 * Service state" header. It then reads each "name: value" line, and the first substring in a fixed
 * list that the line contains decides which field is set. Unparsable numbers and flags become 0
 * and false, while unknown enum names leave Status and Health at their defaults.
 * GetBatteryElectricQuantityPercentage returns only the level.
 */
using System;
using System.Linq;
using System.IO;

namespace evritra.mivenor.service.framework.devicelistener.AdbAdptor
{
    /// <summary>
    /// 电池状态
    /// </summary>
    public class BatteryInfo
    {
        /// <summary>
        /// Level starts at -1, so -1 means no level line was read; GetBatteryInfo also checks it
        /// before accepting a level line.
        /// </summary>
        public BatteryInfo()
        {
            Level = -1;
        }

        /// <summary>
        /// if is the AC Power Connecting
        /// </summary>
        public bool ACPowerConnecting { get; set; }

        /// <summary>
        /// if is the USB Power Connecting
        /// </summary>
        public bool USBPowerConnecting { get; set; }

        /// <summary>
        /// if is the Wireless Power Connecting
        /// </summary>
        public bool WirelessPowerConnecting { get; set; }

        /// <summary>
        /// 电池状态
        /// </summary>
        public BatteryStatus Status { get; set; }

        /// <summary>
        /// 电池健康状态
        /// </summary>
        public BatteryHealthyStatus Health { get; set; }

        /// <summary>
        /// 电池是否有电
        /// </summary>
        public bool Present { get; set; }

        /// <summary>
        /// 电池电量
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 电池电量总刻度
        /// </summary>
        public int Scale { get; set; }

        /// <summary>
        /// 电池当前电压
        /// </summary>
        public int Voltage { get; set; }

        /// <summary>
        /// 电池当前温度
        /// </summary>
        public int Temperature { get; set; }

        /// <summary>
        /// 电池技术
        /// </summary>
        public string Technology { get; set; }

    }

    public class Battery
    {
        /// <summary>
        /// 获取设备电池状态，返回一个BatteryInfo
        /// </summary>
        /// <returns></returns>
        public static BatteryInfo GetBatteryInfo()
        {
            string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "dumpsys", "battery"), false);
            using (StringReader reader = new StringReader(result))
            {
                //discard the first line
                string match = string.Empty;
                // Lines before the header are dropped. If an empty line or the end of the output
                // comes first, the search stops and result keeps the whole output, which is then
                // parsed as it is.
                while (true)
                {
                    match = reader.ReadLine();
                    if (!string.IsNullOrEmpty(match))
                    {
                        if (match.Contains("Current Battery Service state"))
                        {
                            // Rebuilds the text from the header onward, so the parsing loop below
                            // sees only that section.
                            result = match + Environment.NewLine + reader.ReadToEnd();
                            break;
                        }
                        else
                            continue;
                    }
                    else
                        break;
                }
            }

            BatteryInfo info = new BatteryInfo();
            using (StringReader reader = new StringReader(result))
            {
                //Parse the result
                string line = "";
                // The else-if order decides which field a line sets, and the first match wins: "AC
                // " (with its space), USB, Wireless, status, health, present, level, scale,
                // voltage, temp, tech. Matching is a case-sensitive substring test, so "  USB
                // powered: true" sets USBPowerConnecting.
                while (reader.Peek() != -1)
                {
                    line = reader.ReadLine();
                    if (line != "")
                    {
                        if (line.Contains("AC "))
                        {
                            // Only lines that split on ':' into exactly two parts are used, so "
                            // AC powered: false" yields "false", while a value containing another
                            // ':' is skipped.
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string powerStatus = splits[1].Trim();
                                bool acPowerStatus = false;
                                // An unparsable value leaves acPowerStatus false, so the flag is
                                // set false rather than left unchanged; the USB, Wireless and
                                // present flags follow the same rule.
                                bool.TryParse(powerStatus, out acPowerStatus);
                                info.ACPowerConnecting = acPowerStatus;
                            }
                        }
                        else if (line.Contains("USB"))
                        {
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string powerStatus = splits[1].Trim();
                                bool usbPowerStatus = false;
                                bool.TryParse(powerStatus, out usbPowerStatus);
                                info.USBPowerConnecting = usbPowerStatus;
                            }
                        }
                        else if (line.Contains("Wireless"))
                        {
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string powerStatus = splits[1].Trim();
                                bool wirelessPowerStatus = false;
                                bool.TryParse(powerStatus, out wirelessPowerStatus);
                                info.WirelessPowerConnecting = wirelessPowerStatus;
                            }
                        }
                        else if (line.Contains("status"))
                        {
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string statusStr = splits[1].Trim();
                                try
                                {
                                    // Enum.Parse accepts a member name or a number; an unknown
                                    // name throws, and the empty catch leaves Status at its
                                    // default.
                                    info.Status = (BatteryStatus)Enum.Parse(typeof(BatteryStatus), statusStr);
                                }
                                catch (Exception) { }
                            }
                        }
                        else if (line.Contains("health"))
                        {
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string statusStr = splits[1].Trim();
                                try
                                {
                                    // Same rule as Status: an unparsable health value is ignored.
                                    info.Health = (BatteryHealthyStatus)Enum.Parse(typeof(BatteryHealthyStatus), statusStr);
                                }
                                catch (Exception) { }
                            }
                        }
                        else if (line.Contains("present"))
                        {
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string presentStr = splits[1].Trim();
                                bool present = false;
                                bool.TryParse(presentStr, out present);
                                info.Present = present;
                            }
                        }
                        else if (line.Contains("level"))
                        {
                            // A level line is accepted only while Level is still -1 or exactly 50.
                            // Given "level: 50" then "level: 87", Level ends at 87; given "level:
                            // 87" then "level: 50", it stays at 87. An unparsable first level sets
                            // 0, and later level lines are then ignored.
                            if (info.Level < 0 || info.Level == 50)
                            {
                                string[] splits = SplitInforString(line);
                                if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                                {
                                    string levelStr = splits[1].Trim();
                                    int level = 0;
                                    int.TryParse(levelStr, out level);
                                    info.Level = level;
                                }
                            }
                        }
                        else if (line.Contains("scale"))
                        {
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string scaleStr = splits[1].Trim();
                                int scale = 0;
                                int.TryParse(scaleStr, out scale);
                                info.Scale = scale;
                            }
                        }
                        else if (line.Contains("voltage"))
                        {
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string voltageStr = splits[1].Trim();
                                int voltage = 0;
                                int.TryParse(voltageStr, out voltage);
                                info.Voltage = voltage;
                            }
                        }
                        else if (line.Contains("temp"))
                        {
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string tmpStr = splits[1].Trim();
                                int tmp = 0;
                                int.TryParse(tmpStr, out tmp);
                                // Temperature is stored as the printed integer, with no unit
                                // conversion.
                                info.Temperature = tmp;
                            }
                        }
                        else if (line.Contains("tech"))
                        {
                            string[] splits = SplitInforString(line);
                            if (splits != null && splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                            {
                                string tech = splits[1].Trim();
                                info.Technology = tech;
                            }
                        }
                    }
                }

                // A new BatteryInfo is returned whenever parsing completes, even when no line
                // matched.
                return info;
            }
        }

        /// <summary>
        /// 获取电池电量，百分比
        /// </summary>
        /// <returns></returns>
        public static int GetBatteryElectricQuantityPercentage()
        {
            // Gives the parsed level, which is -1 when the output had no level line.
            BatteryInfo info = GetBatteryInfo();
            if (info != null)
                return info.Level;
            else
                return -1;
        }

        /// <summary>
        /// Returns null for null or empty input; otherwise returns the ':'-separated parts with
        /// empty parts removed.
        /// </summary>
        private static string[] SplitInforString(string infoStr)
        {
            if (!string.IsNullOrEmpty(infoStr))
                return infoStr.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            else
                return null;
        }
    }
}
