using System;

namespace evritra.mivenor.service.framework.services.Download
{
    /// <summary>
    /// A change in the status of one download, named by its address.
    /// </summary>
    public class RemoteDownloadStatusEventArgs : EventArgs
    {
        public string FileUrl { get; set; }

        public DownloadStatus Status { get; set; }
    }
}
