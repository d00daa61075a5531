using System.Collections.Generic;

namespace evritra.mivenor.service.framework.services.Device
{
    /// <summary>
    /// The serials of the phones online on adb now.
    /// </summary>
    public class DeviceConnectionManager
    {
        public List<string> ConnectedDevices { get; private set; }

        public DeviceConnectionManager()
        {
            ConnectedDevices = new List<string>();
        }
    }
}
