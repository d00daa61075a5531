/*
 * Downloads files over HTTP on worker tasks. Each file goes into DownloadFolder under the
 * unescaped last path segment of its address. AddAuto records the address in running, so only one
 * download per address runs at a time, and Stop cancels it through the same token. Download reuses
 * a file that already passes its MD5 check. Otherwise it streams to a ".part" file, checks it,
 * moves it into place and unpacks it when asked. It reports Started only for a real transfer, and
 * each run ends with one final status sent to the DownloadManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.services.Download;

namespace evritra.mivenor.service.framework.download
{
    /// <summary>
    /// Downloads files over HTTP into one folder, each under the last part of its address.
    /// </summary>
    public class DownloadService
    {
        /// <summary>
        /// One HttpClient is shared by every instance and every download.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private readonly DownloadManager manager;
        /// <summary>
        /// Keyed by address. An entry lasts from AddAuto until the finally block in Download.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> running = new Dictionary<string, CancellationTokenSource>();

        internal DownloadService(DownloadManager manager, string downloadFolder)
        {
            this.manager = manager;
            DownloadFolder = downloadFolder;
        }

        /// <summary>
        /// The program's download folder: "downloads" beside the program.
        /// </summary>
        public static readonly string DefaultFolder = Path.Combine(AppContext.BaseDirectory, "downloads");

        public string DownloadFolder { get; private set; }

        /// <summary>
        /// Where the file of this address is kept; a zip that was unpacked sits in the folder of
        /// the same name without ".zip" beside it.
        /// </summary>
        public string GetFilePath(string url)
        {
            return GetFilePath(DownloadFolder, url);
        }

        public static string GetFilePath(string downloadFolder, string url)
        {
            return Path.Combine(downloadFolder, Uri.UnescapeDataString(Path.GetFileName(new Uri(url).AbsolutePath)));
        }

        /// <summary>
        /// Queues the file and starts it at once. A file already there that passes its MD5 check
        /// is reported AlreadyFinished, and a file already downloading is not started again.
        /// </summary>
        public void AddAuto(DownloadInfo info)
        {
            // If the address is already running, this new source is simply dropped.
            CancellationTokenSource cancel = new CancellationTokenSource();
            lock (running)
            {
                if (running.ContainsKey(info.FileUrl))
                {
                    return;
                }
                running.Add(info.FileUrl, cancel);
            }
            // The task isn't awaited; Download reports the outcome itself.
            Task.Run(() => Download(info, cancel.Token));
        }

        /// <summary>
        /// Cancels the download of this address, which then reports Cancelled.
        /// </summary>
        public void Stop(string url)
        {
            lock (running)
            {
                CancellationTokenSource cancel;
                // An unknown or finished address does nothing.
                if (running.TryGetValue(url, out cancel))
                {
                    cancel.Cancel();
                }
            }
        }

        private async Task Download(DownloadInfo info, CancellationToken cancel)
        {
            string path = GetFilePath(info.FileUrl);
            // The result stays Failed unless a later step changes it, so an MD5 mismatch and any
            // unexpected exception both report Failed.
            DownloadStatus result = DownloadStatus.Failed;
            try
            {
                // A file that is already valid is reused without a Started report.
                if (File.Exists(path) && Verified(info, path))
                {
                    result = Unpack(info, path) ? DownloadStatus.AlreadyFinished : DownloadStatus.UnzipFailed;
                    return;
                }
                manager.Report(info, DownloadStatus.Started);
                Directory.CreateDirectory(DownloadFolder);
                // Writing to ".part" means a broken transfer never leaves a partial file under the
                // final name, which the check above would then test.
                string part = path + ".part";
                // ResponseHeadersRead lets the body stream to disk instead of being buffered whole
                // in memory.
                using (HttpResponseMessage response = await client.GetAsync(info.FileUrl, HttpCompletionOption.ResponseHeadersRead, cancel))
                {
                    // A status other than success throws here and ends as Failed.
                    response.EnsureSuccessStatusCode();
                    using (Stream body = await response.Content.ReadAsStreamAsync(cancel))
                    using (FileStream file = File.Create(part))
                    {
                        await body.CopyToAsync(file, cancel);
                    }
                }
                if (!Verified(info, part))
                {
                    LogHelper.LogInstance.Error(string.Format("Download {0}: MD5 does not match {1}", info.FileUrl, info.MD5));
                    File.Delete(part);
                    // Returning still runs the finally block, which reports Failed.
                    return;
                }
                // Overwrite is on, so a stale file that failed the check is replaced.
                File.Move(part, path, true);
                result = Unpack(info, path) ? DownloadStatus.Finished : DownloadStatus.UnzipFailed;
            }
            catch (OperationCanceledException)
            {
                // The token stops either the request or the copy.
                result = DownloadStatus.Cancelled;
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("Download " + info.FileUrl + " failed", ex);
            }
            finally
            {
                // The entry is removed before the report, so a listener can start the same address
                // again right away.
                lock (running)
                {
                    running.Remove(info.FileUrl);
                }
                manager.Report(info, result);
            }
        }

        private static bool Verified(DownloadInfo info, string path)
        {
            // With no MD5 given, any file is accepted.
            if (string.IsNullOrEmpty(info.MD5))
            {
                return true;
            }
            using (FileStream file = File.OpenRead(path))
            {
                // ToHexString gives uppercase, so the comparison ignores case to accept lowercase
                // hashes as well.
                return Convert.ToHexString(MD5.HashData(file)).Equals(info.MD5, StringComparison.OrdinalIgnoreCase);
            }
        }

        private static bool Unpack(DownloadInfo info, string path)
        {
            if (!info.UnZip)
            {
                return true;
            }
            try
            {
                // Files are extracted into a folder beside the zip, named without its extension
                // (downloads/rom.zip becomes downloads/rom), overwriting files already there.
                ZipFile.ExtractToDirectory(path, Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path)), true);
                return true;
            }
            catch (InvalidDataException ex)
            {
                // Only damaged-zip errors become UnzipFailed; other exceptions reach the catch in
                // Download and end as Failed.
                LogHelper.LogInstance.Error("Unzip " + path + " failed", ex);
                return false;
            }
        }
    }
}
