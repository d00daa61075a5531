/*
 * Parses the text of adb shell dumpsys battery into a BatteryInfo. GetBatteryInfo first cuts the
 * output so it starts at the "Current Battery Service state" header, when that header appears
 * before any empty line. It then reads the text line by line, picks a field by the first keyword
 * the line contains, and takes the value from a "name: value" pair split by SplitInforString.
 * Fields whose lines are missing or unparsable keep their defaults.
 * GetBatteryElectricQuantityPercentage reduces the result to its level.
 */
using evritra.mivenor.service.common.log;
using System;
using System.IO;
using System.Linq;

namespace evritra.mivenor.service.evrirex.vibeflash.Adb
{
    /// <summary>
    /// Plain result holder filled by Battery.GetBatteryInfo. Properties with no matching line keep
    /// their type defaults, except Level.
    /// </summary>
    public class BatteryInfo
    {
        /// <summary>
        /// -1 marks a level not yet read. GetBatteryInfo relies on it to accept the first level
        /// line, and callers see -1 when none was parsed.
        /// </summary>
        public BatteryInfo() { Level = -1; }

        public bool ACPowerConnecting { get; set; }
        public bool USBPowerConnecting { get; set; }
        public bool WirelessPowerConnecting { get; set; }
        public BatteryStatus Status { get; set; }
        public BatteryHealthyStatus Health { get; set; }
        public bool Present { get; set; }

        public int Level { get; set; }
        public int Scale { get; set; }
        public int Voltage { get; set; }
        public int Temperature { get; set; }
        public string Technology { get; set; }
    }

    /// <summary>
    /// battery实体类
    /// </summary>
    public class Battery
    {
        /// <summary>
        /// 获取当前battery信息
        /// </summary>
        public static BatteryInfo GetBatteryInfo()
        {
            string str = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "dumpsys", "battery"), false);
            using (StringReader srread = new StringReader(str))
            {
                // Stops at the first empty line or at the header. If the header is never reached,
                // str still holds the full output and the parse below works on all of it.
                while (true)
                {
                    string nowLine = srread.ReadLine();
                    if (string.IsNullOrEmpty(nowLine))
                        break;
                    if (nowLine.Contains("Current Battery Service state"))
                    {
                        // Rebuilds str from the header line onward, dropping whatever came before
                        // it.
                        str = nowLine + Environment.NewLine + srread.ReadToEnd();
                        break;
                    }
                }
            }

            BatteryInfo bat = new BatteryInfo();
            using (StringReader sr = new StringReader(str))
            {
                string line = "";
                // The branches are tested in order and only the first match handles a line. A line
                // containing "USB" is read as USB power even if it also contains "voltage" or
                // "status".
                while (sr.Peek() != -1)
                {
                    line = sr.ReadLine();
                    if (line == "")
                        continue;
                    // Matches "AC " with a trailing space. The value must parse as true or false
                    // in any letter case; otherwise the flag stays false.
                    if (line.Contains("AC "))
                    {
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            bool resultbool = false;
                            bool.TryParse(infovalue, out resultbool);
                            bat.ACPowerConnecting = resultbool;
                        }
                    }
                    else if (line.Contains("USB"))
                    {
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            bool resultbool = false;
                            bool.TryParse(infovalue, out resultbool);
                            bat.USBPowerConnecting = resultbool;
                        }
                    }
                    else if (line.Contains("Wireless"))
                    {
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            bool resultbool = false;
                            bool.TryParse(infovalue, out resultbool);
                            bat.WirelessPowerConnecting = resultbool;
                        }
                    }
                    else if (line.Contains("status"))
                    {
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            try
                            {
                                // Enum.Parse is case-sensitive here and also accepts numeric
                                // strings. A value it rejects is logged, and Status keeps its
                                // previous value.
                                bat.Status = (BatteryStatus)Enum.Parse(typeof(BatteryStatus), infovalue);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.Adb.BatteryInfo.GetBatteryInfo() error. ex:" + ex.ToString());
                            }
                        }
                    }
                    else if (line.Contains("health"))
                    {
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            try
                            {
                                // Unlike status, a health value that fails to parse is dropped
                                // silently.
                                bat.Health = (BatteryHealthyStatus)Enum.Parse(typeof(BatteryHealthyStatus), infovalue);
                            }
                            catch 
                            {
                            }
                        }
                    }
                    else if (line.Contains("present"))
                    {
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            bool resultbool = false;
                            bool.TryParse(infovalue, out resultbool);
                            bat.Present = resultbool;
                        }
                    }
                    else if (line.Contains("level"))
                    {
                        //bugid:51952,51961
                        if (bat.Level < 0 || bat.Level == 50)
                        {
                            string[] strArray = SplitInforString(line);
                            if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                            {
                                string infovalue = strArray[1].Trim();
                                int resultint = 0;
                                // An unparsable level stores 0. That blocks every later level
                                // line, because 0 is neither negative nor 50.
                                int.TryParse(infovalue, out resultint);
                                bat.Level = resultint;
                            }
                        }
                    }
                    else if (line.Contains("scale"))
                    {
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            int resultint = 0;
                            int.TryParse(infovalue, out resultint);
                            bat.Scale = resultint;
                        }
                    }
                    else if (line.Contains("voltage"))
                    {
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            int resultint = 0;
                            int.TryParse(infovalue, out resultint);
                            bat.Voltage = resultint;
                        }
                    }
                    else if (line.Contains("temp"))
                    {
                        // Matches any line containing "temp" once every earlier keyword has been
                        // ruled out. The parsed integer is stored without scaling.
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            int resultint = 0;
                            int.TryParse(infovalue, out resultint);
                            bat.Temperature = resultint;
                        }
                    }
                    else if (line.Contains("tech"))
                    {
                        string[] strArray = SplitInforString(line);
                        if (strArray != null && strArray.Length == 2 && !string.IsNullOrEmpty(strArray[1]))
                        {
                            string infovalue = strArray[1].Trim();
                            bat.Technology = infovalue;
                        }
                    }
                }
                // A new BatteryInfo is returned even when no line matched, so this return path
                // never yields null.
                return bat;
            }
        }

        /// <summary>
        /// 分割电池信息
        /// </summary>
        /// <param name="infoStr">要分割的电池信息</param>
        private static string[] SplitInforString(string infoStr)
        {
            // Splits on every ':' and drops empty pieces. "  level: 85" gives two parts, and 85
            // after trimming. A value that itself holds a colon yields three parts and fails the
            // callers' length check. A line ending in ':' gives one part.
            if (!string.IsNullOrEmpty(infoStr))
                return infoStr.Split(new char[] {':'},StringSplitOptions.RemoveEmptyEntries);
            return null;
        }

        /// <summary>
        /// 获取电池电量百分比
        /// </summary>
        public static int GetBatteryElectricQuantityPercentage()
        {
            //dumpsys(level)
            BatteryInfo bat = GetBatteryInfo();
            // The level is returned exactly as parsed, without dividing by Scale. It is -1 when no
            // level line was found and 0 when the value could not be parsed.
            if(bat != null)
            {
                return bat.Level;
            }
            return -1;
        }
    }
}
