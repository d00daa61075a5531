namespace evritra.mivenor.service.framework.services.Download
{
    /// <summary>
    /// One file to download.
    /// </summary>
    public class DownloadInfo
    {
        public string DownloadUrl { get; set; }
    }
}
