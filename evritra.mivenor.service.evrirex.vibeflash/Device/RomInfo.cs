namespace evritra.mivenor.service.evrirex.vibeflash.Device
{
    /// <summary>
    /// The newer ROM the firmware service offers the phone; a size of 0 means none.
    /// </summary>
    public class RomInfo
    {
        public string NewVersionName { get; set; }

        public string object_to_name { get; set; }

        public string desc_cn { get; set; }

        public string desc_url { get; set; }

        public string downloadMD5 { get; set; }

        public long downloadFileSize { get; set; }

        public int downloadLevel { get; set; }

        public int needbackup { get; set; }

        public string downloadUrl { get; set; }

        public string downloadFileName { get; set; }
    }
}
