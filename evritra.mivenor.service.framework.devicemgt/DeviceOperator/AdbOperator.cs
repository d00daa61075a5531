/*
 * Lists the phones adb can see by running "adb devices -l" and turning each device line into a
 * DeviceDataEx with its serial, state and model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SharpAdbClient;

namespace evritra.mivenor.service.framework.devicemgt.DeviceOperator
{
    public class AdbOperator
    {
        /// <summary>
        /// The devices that "adb devices -l" lists: "serial state key:value …" a line.
        /// </summary>
        public List<DeviceDataEx> FindAdbDevices()
        {
            List<DeviceDataEx> devices = new List<DeviceDataEx>();
            // The whole output is read as one string, then split into lines.
            string result = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbCommand("devices", "-l"), false);
            using (StringReader reader = new StringReader(result))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // This skips the header, daemon notices that start with "*", and blank or
                    // one-field lines.
                    if (fields.Length < 2 || line.StartsWith("List of devices") || line.StartsWith("*"))
                    {
                        continue;
                    }
                    DeviceDataEx device = new DeviceDataEx(new DeviceData { Serial = fields[0] });
                    // "device" maps to Online and "unauthorized" to Unauthorized; any other word,
                    // such as "offline", maps to Offline.
                    device.State = fields[1] == "device" ? DeviceStateEx.Online : fields[1] == "unauthorized" ? DeviceStateEx.Unauthorized : DeviceStateEx.Offline;
                    // For example, "ABC123 device usb:1-1 model:Pixel_5" gives serial ABC123,
                    // Online, and model Pixel_5.
                    foreach (string field in fields)
                    {
                        if (field.StartsWith("model:"))
                        {
                            device.Model = field.Substring("model:".Length);
                        }
                    }
                    devices.Add(device);
                }
            }
            return devices;
        }
    }
}
