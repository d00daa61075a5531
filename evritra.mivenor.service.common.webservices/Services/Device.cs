using evritra.mivenor.service.common.webservices.Entity;

namespace evritra.mivenor.service.common.webservices.Services
{
    /// <summary>
    /// The update service of the maker's web services.
    /// </summary>
    public class Device : BaseService
    {
        /// <summary>
        /// Null when the model has no update config or the service cannot be reached.
        /// </summary>
        public DeviceInfo VibeFlashConfig(DeviceRequest request)
        {
            string url = Configurations.GetConfig("webservice_vibeflashconfig");
            return JObjectConvert.ToObject<DeviceInfo>(Do(p => Work(p, url), request));
        }

        public Resource GetDeviceIcon(DeviceRequest request)
        {
            string url = Configurations.GetConfig("webservice_deviceicon");
            return JObjectConvert.ToObject<Resource>(Do(p => Work(p, url), request));
        }

        public void PostUpgradeFlashInfo(UpgradeFlashInfoRequest request)
        {
            string message;
            string url = Configurations.GetConfig("webservice_upgradeflashinfo");
            Do(p => Work(p, url), request, true, out message);
        }
    }
}
