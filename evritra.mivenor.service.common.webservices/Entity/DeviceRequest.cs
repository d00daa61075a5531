namespace evritra.mivenor.service.common.webservices.Entity
{
    /// <summary>
    /// WebApiProxy.GetIconResource sets only modelName and hwcode.
    /// </summary>
    public class DeviceRequest
    {
        public string brand { get; set; }

        public string modelName { get; set; }

        public string hwcode { get; set; }

        public string carrier { get; set; }
    }
}
