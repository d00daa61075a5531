using System.Collections.Generic;

namespace evritra.mivenor.service.common.webservices.Entity
{
    /// <summary>
    /// How a phone model is updated: where the ROM is pushed and the files it needs.
    /// </summary>
    public class DeviceInfo
    {
        public string modelName { get; set; }

        public string hwcode { get; set; }

        public string carrier { get; set; }

        public string PushPath { get; set; }

        /// <summary>
        /// True when PushPath is on the phone's internal storage.
        /// </summary>
        public bool PushPathType { get; set; }

        public List<Resource> Resources { get; set; }
    }
}
