namespace evritra.mivenor.service.evrirex.vibeflash.Device
{
    /// <summary>
    /// One storage of the phone as df shows it.
    /// </summary>
    public class DeviceStorageInfo
    {
        public string path { get; set; }

        public string inst { get; set; }

        public string partition { get; set; }

        public string total { get; set; }

        public string used { get; set; }

        public string free { get; set; }

        public double percent { get; set; }
    }
}
