using evritra.mivenor.service.framework.services.Device;

namespace evritra.mivenor.service.evrirex.flash.common
{
    /// <summary>
    /// The phone's state when a plug-in starts. It is built by the device manager of the framework
    /// library, which compiles this file.
    /// </summary>
    public class DeviceInfoModel
    {
        public DeviceStatus Status { get; set; }
    }
}
