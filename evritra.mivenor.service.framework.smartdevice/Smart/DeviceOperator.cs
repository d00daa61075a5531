using System;
using System.Collections.Generic;
using System.IO;

namespace evritra.mivenor.service.framework.smartdevice.Smart
{
    /// <summary>
    /// adb on one phone, named by its serial.
    /// </summary>
    public static class DeviceOperator
    {
        /// <summary>
        /// Runs "adb -s id shell command"; throws when adb cannot reach the phone.
        /// </summary>
        public static string Shell(string id, string command)
        {
            return Command("shell " + command, -1, id);
        }

        /// <summary>
        /// Runs "adb -s id command" (timeout -1: none); throws when adb cannot reach the phone.
        /// </summary>
        public static string Command(string command, int timeout, string id)
        {
            string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbCommand(Target(id), command).WithTimeout(timeout), false);
            if (result.StartsWith("error:"))
            {
                throw new InvalidOperationException(result.Trim());
            }
            return result;
        }

        public static bool PushFile(string id, string local, string remote)
        {
            return AdbCmdRunner.ExecuteAdbCommandReturnExitCode(AdbCmdRunner.FormAdbCommand(Target(id), "push", "\"" + local + "\"", "\"" + remote + "\"")) == 0;
        }

        /// <summary>
        /// The serials that "adb devices" lists as ready ("device").
        /// </summary>
        public static List<string> FindDevices()
        {
            List<string> serials = new List<string>();
            string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbCommand("devices"), false);
            using (StringReader reader = new StringReader(result))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split(new char[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length == 2 && fields[1] == "device")
                    {
                        serials.Add(fields[0]);
                    }
                }
            }
            return serials;
        }

        private static string Target(string id)
        {
            return string.IsNullOrEmpty(id) ? string.Empty : "-s " + id;
        }
    }
}
