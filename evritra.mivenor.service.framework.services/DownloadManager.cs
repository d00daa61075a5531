using System;
using evritra.mivenor.service.framework.download;
using evritra.mivenor.service.framework.services.Download;

namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// The program's downloads: DownloadService takes the files, and DownloadStatusChanged tells
    /// every listener how each of them goes.
    /// </summary>
    public class DownloadManager
    {
        public DownloadManager(string downloadFolder)
        {
            DownloadService = new DownloadService(this, downloadFolder);
        }

        public DownloadService DownloadService { get; private set; }

        public event EventHandler<RemoteDownloadStatusEventArgs> DownloadStatusChanged;

        internal void Report(DownloadInfo info, DownloadStatus status)
        {
            info.Status = status;
            DownloadStatusChanged?.Invoke(this, new RemoteDownloadStatusEventArgs { FileUrl = info.FileUrl, Status = status });
        }
    }
}
