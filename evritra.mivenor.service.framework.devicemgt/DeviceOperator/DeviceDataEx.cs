using SharpAdbClient;

namespace evritra.mivenor.service.framework.devicemgt.DeviceOperator
{
    /// <summary>
    /// A device that the scan found, with its model and its state.
    /// </summary>
    public class DeviceDataEx
    {
        public DeviceDataEx(DeviceData data)
        {
            Serial = data.Serial;
        }

        public string Serial { get; set; }

        public string Model { get; set; }

        public DeviceStateEx State { get; set; }
    }
}
