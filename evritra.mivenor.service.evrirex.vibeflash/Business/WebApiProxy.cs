/*
 * Wraps the device web service and routes icon downloads through the shared download manager.
 * GetDeviceIcon records a callback for each resource URL and queues the download. The download
 * manager's status event, subscribed in the constructor and removed in Dispose, runs a URL's
 * callbacks once its download completes. The callback table is read and written only under a lock
 * on the instance.
 */
using evritra.mivenor.service.common.webservices.Entity;
using evritra.mivenor.service.common.webservices.Services;
using evritra.mivenor.service.framework.services.Download;
using evritra.mivenor.service.evrirex.flash.common;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    public class WebApiProxy
    {
        private static WebApiProxy _instance;
        /// <summary>
        /// Maps a resource URL to its callbacks; repeat requests for the same URL are combined into
        /// one multicast delegate.
        /// </summary>
        private Dictionary<string, Action<DownloadStatus>> _downloadTasks;
        public static WebApiProxy Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                return _instance = new WebApiProxy();
            }
        }
        /// <summary>
        /// The constructor is public, so every instance subscribes its own handler, and each
        /// handler stays subscribed until Dispose is called on that instance.
        /// </summary>
        public WebApiProxy()
        {
            _downloadTasks = new Dictionary<string, Action<DownloadStatus>>();
            FlashContext.SingleInstance.DownloadManager.DownloadStatusChanged += new EventHandler<RemoteDownloadStatusEventArgs>(DownloadManager_DownloadStatusChanged);
        }
        /// <summary>
        /// Each read builds a new Device service client; nothing is cached.
        /// </summary>
        public evritra.mivenor.service.common.webservices.Services.Device _DeviceProxy
        {
            get
            {
                return new evritra.mivenor.service.common.webservices.Services.Device();
            }
        }
        public void SyncUpgradeFlashInfo(UpgradeFlashInfoRequest flashInfo)
        {
            _DeviceProxy.PostUpgradeFlashInfo(flashInfo);
        }
        private void DownloadManager_DownloadStatusChanged(object sender, RemoteDownloadStatusEventArgs e)
        {
            Action<DownloadStatus> callback;
            lock (this)
            {
                if (!_downloadTasks.TryGetValue(e.FileUrl, out callback))
                {
                    return;
                }
                // Only Complete removes the entry; any other status leaves the callbacks
                // registered and invokes nothing. The callbacks run outside the lock.
                if (e.Status == DownloadStatus.Complete)
                {
                    _downloadTasks.Remove(e.FileUrl);
                }
            }
            switch (e.Status)
            {
                case DownloadStatus.Complete:
                    callback?.Invoke(DownloadStatus.Complete);
                    break;
                default:
                    break;
            }
        }
        public Resource GetIconResource(string modelname,string hwcode)
        {
            DeviceRequest request = new DeviceRequest();
            request.modelName = modelname;
            request.hwcode = hwcode;
            return _DeviceProxy.GetDeviceIcon(request);
        }
        public ImageSource GetDeviceIcon(Resource resource, Action<DownloadStatus> callback)
        {
            if (callback != null)
            {
                lock (this)
                {
                    if (!_downloadTasks.ContainsKey(resource.ResourceUrl))
                    {
                        _downloadTasks.Add(resource.ResourceUrl, callback);
                    }
                    else
                    {
                        // For example, two requests for the same URL with callbacks A and B store
                        // A+B, so on Complete both run once and the entry is dropped.
                        _downloadTasks[resource.ResourceUrl] += callback;
                    }
                }
            }
            DownloadInfo downloadInfo = new DownloadInfo()
            {
                DownloadUrl = resource.ResourceUrl,
                MD5 = resource.Md5,
                FileType = "ICON"
            };
            FlashContext.SingleInstance.DownloadManager.DownloadService.AddAuto(downloadInfo);
            // The icon is never returned directly; a caller learns of it only through the
            // callback.
            return null;
        }
        public void Dispose()
        {
            // Removal works with a new delegate because delegates to the same method on the same
            // instance compare equal.
            FlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= new EventHandler<RemoteDownloadStatusEventArgs>(DownloadManager_DownloadStatusChanged);
        }
    }
}
