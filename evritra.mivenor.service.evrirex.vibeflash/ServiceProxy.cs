/*
 * Fetches the update settings for one phone from the web service by filling a request with its
 * brand, model, hardware code and carrier, logging before and after the call, and returning the
 * service's answer as is.
 */
using evritra.mivenor.service.common.webservices.Entity;
using evritra.mivenor.service.common.webservices.Services;
using evritra.mivenor.service.common.log;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// OTA Server Service Proxy
    /// </summary>
    public sealed class ServiceProxy
    {
        /// <summary>
        /// Synchronous call. It returns the service result unchanged, possibly null, and the loader
        /// treats null as "no config".
        /// </summary>
        public DeviceInfo GetOTAFlashingConfig(string brand, string modelName, string hwCode, string carrier)
        {
            LogHelper.LogInstance.Info(string.Format("Begin get ota server config [Brand:{0}][ModelName:{1}][HWCode:{2}][Carrier:{3}] ", brand, modelName, hwCode, carrier));
            // A new service client is built on each call and nothing is kept between calls.
            evritra.mivenor.service.common.webservices.Services.Device svr = new evritra.mivenor.service.common.webservices.Services.Device();
            DeviceRequest request = new DeviceRequest();
            request.brand = brand;
            request.modelName = modelName;
            request.hwcode = hwCode;
            request.carrier = carrier;
            DeviceInfo deviceInfo = svr.VibeFlashConfig(request);
            // Only whether an answer came back is logged, not its contents, so the log shows when
            // the service had no settings for this phone.
            LogHelper.LogInstance.Info(string.Format("Server ota config responsed [Brand:{0}][ModelName:{1}][HWCode:{2}][Carrier:{3}] ota server config instance is {4}", 
                brand, modelName, hwCode, carrier, null == deviceInfo ? "null" : "not null"));
            return deviceInfo;
        }
    }
}
