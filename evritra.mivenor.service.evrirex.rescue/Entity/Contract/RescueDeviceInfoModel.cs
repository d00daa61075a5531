namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// The report of one rescue, sent to the web service after it.
    /// </summary>
    public class RescueDeviceInfoModel : MotoResourceRequestModel
    {
        public string IMEI { get; set; }

        public string Version { get; set; }

        public bool RescueResult { get; set; }

        public string RescueTime { get; set; }

        public string category { get; set; }

        public bool automatched { get; set; }

        public string errorMsg { get; set; }

        public string userName { get; set; }

        public string clientUuid { get; set; }
    }
}
