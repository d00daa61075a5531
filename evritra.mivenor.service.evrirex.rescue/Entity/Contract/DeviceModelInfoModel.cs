namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// A phone model of the rescue catalogue; Recipe is the recipe that reads it in fastboot.
    /// </summary>
    public class DeviceModelInfoModel
    {
        public string ModelName { get; set; }

        public string MarketName { get; set; }

        public string PlatForm { get; set; }

        public bool ReadSupport { get; set; }

        public string Recipe { get; set; }
    }
}
