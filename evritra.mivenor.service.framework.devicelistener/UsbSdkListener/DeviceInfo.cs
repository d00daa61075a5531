/*
 * Device identifiers parsed from the JSON reply; JSON keys must match these property names.
 */
using System;

namespace evritra.mivenor.service.framework.devicelistener.UsbSdkListener
{
    public class DeviceInfo
    {
        public String IMEI { set; get; }

        public String IMEI2 { set; get; }

        public String SN { set; get; }

        public String PN { set; get; }
    }
}
