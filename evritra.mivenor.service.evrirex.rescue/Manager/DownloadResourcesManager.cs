/*
 * Downloads a set of files and turns the download manager's per-file status events into a few
 * calls of one callback. PrepareFlashingResources hooks a handler onto the shared
 * DownloadStatusChanged event before it queues any file. The handler reports Started as each file
 * begins, then one Finished once every file is done, or else the first other status. DownloadIcon
 * reuses that path for a single file, ResourceReady checks the files on disk, and GetFileSize asks
 * the server with a HEAD request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.framework.services.Download;

namespace evritra.mivenor.service.evrirex.rescue.Manager
{
    /// <summary>
    /// Downloads a rescue's files through the program's download manager and tells the wizard how
    /// the set goes: Started, then Finished once every file is there, or the first failure.
    /// </summary>
    public class DownloadResourcesManager
    {
        private static readonly DownloadResourcesManager instance = new DownloadResourcesManager();
        private static readonly HttpClient client = new HttpClient();

        public static DownloadResourcesManager SingleInstance
        {
            get { return instance; }
        }

        public void PrepareFlashingResources(string modelName, List<DownloadInfo> infos, Action<string, DownloadStatus> callback)
        {
            // Tracks each file by its URL, so two infos with the same FileUrl make ToDictionary
            // throw.
            Dictionary<string, DownloadStatus> pending = infos.ToDictionary(i => i.FileUrl, i => DownloadStatus.Idle);
            bool ended = false;
            // Set to null first so the lambda can refer to itself when it unsubscribes.
            EventHandler<RemoteDownloadStatusEventArgs> handler = null;
            handler = (sender, e) =>
            {
                DownloadStatus report;
                lock (pending)
                {
                    // Ignores events that arrive after the set has ended, and events for files
                    // outside this set.
                    if (ended || !pending.ContainsKey(e.FileUrl))
                    {
                        return;
                    }
                    pending[e.FileUrl] = e.Status;
                    if (e.Status == DownloadStatus.Started)
                    {
                        report = DownloadStatus.Started;
                    }
                    else if (e.Status == DownloadStatus.Finished || e.Status == DownloadStatus.AlreadyFinished)
                    {
                        // Waits for the whole set. With three files, the first two Finished events
                        // return here, and only the third reports Finished.
                        if (pending.Values.Any(s => s != DownloadStatus.Finished && s != DownloadStatus.AlreadyFinished))
                        {
                            return;
                        }
                        report = DownloadStatus.Finished;
                        ended = true;
                    }
                    else
                    {
                        // Any status other than Started, Finished or AlreadyFinished ends the set
                        // at once and is passed on unchanged.
                        report = e.Status;
                        ended = true;
                    }
                    if (ended)
                    {
                        // Unsubscribing inside the lock means no later event for this set reaches
                        // the callback.
                        FlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= handler;
                    }
                }
                // Called outside the lock. Started reaches the callback once for each file that
                // starts.
                callback(modelName, report);
            };
            // Subscribed before anything is queued, so a status raised straight away is still
            // seen.
            FlashContext.SingleInstance.DownloadManager.DownloadStatusChanged += handler;
            foreach (DownloadInfo info in infos)
            {
                FlashContext.SingleInstance.DownloadManager.DownloadService.AddAuto(info);
            }
        }

        /// <summary>
        /// True when every file of these addresses is downloaded.
        /// </summary>
        public bool ResourceReady(List<string> urls)
        {
            return urls.All(url => GlobalFun.Exists(FlashContext.SingleInstance.DownloadManager.DownloadService.GetFilePath(url)));
        }

        /// <summary>
        /// Downloads an icon; the callback gets its final status.
        /// </summary>
        public void DownloadIcon(DownloadInfo info, Action<string, DownloadStatus> callback)
        {
            PrepareFlashingResources(info.FileUrl, new List<DownloadInfo> { info }, callback);
        }

        /// <summary>
        /// The size the server gives for the file; 0 when it gives none.
        /// </summary>
        public long GetFileSize(string url)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, url))
                using (HttpResponseMessage response = client.Send(request))
                {
                    // A failed status or a missing Content-Length header both give 0.
                    return response.IsSuccessStatusCode ? response.Content.Headers.ContentLength ?? 0 : 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("Reading the size of " + url + " failed", ex);
                return 0;
            }
        }
    }
}
