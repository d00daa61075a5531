namespace evritra.mivenor.service.framework.services.Download
{
    /// <summary>
    /// One file to download. The download service keeps its Status up to date.
    /// </summary>
    public class DownloadInfo
    {
        public string DownloadUrl { get; set; }

        /// <summary>
        /// The address that names this download in status events.
        /// </summary>
        public string FileUrl
        {
            get { return DownloadUrl; }
        }

        /// <summary>
        /// The file's MD5 as hex text; empty or null when it is not to be checked.
        /// </summary>
        public string MD5 { get; set; }

        /// <summary>
        /// What the file is for, such as ROM, APK, TOOL or ICON.
        /// </summary>
        public string FileType { get; set; }

        public long FileSize { get; set; }

        /// <summary>
        /// True for the file the screen shows while it downloads.
        /// </summary>
        public bool ShowInUI { get; set; }

        /// <summary>
        /// True when the downloaded zip is to be unpacked beside it.
        /// </summary>
        public bool UnZip { get; set; }

        public DownloadStatus Status { get; set; }
    }
}
