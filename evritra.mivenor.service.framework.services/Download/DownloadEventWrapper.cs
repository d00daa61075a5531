/*
 * Forwards local and remote download status changes to subscribers of its two events, passing
 * sender and arguments through unchanged. As a MarshalByRefObject, it is reached by reference
 * across application domain boundaries.
 */
using System;
using evritra.mivenor.service.framework.socket;

namespace evritra.mivenor.service.framework.services.Download
{
    public class DownloadEventWrapper : MarshalByRefObject
    {
        /// <summary>
        /// 下载状态改变处理器
        /// </summary>
        public event EventHandler<DownloadInfo> OnLocalDownloadStatusChanged;

        /// <summary>
        /// 远程下载状态改变处理器
        /// </summary>
        public event EventHandler<RemoteDownloadStatusEventArgs> OnLocalRemoteDownloadStatusChanged;

        /// <summary>
        /// 下载状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DownloadStatusChanged(object sender, DownloadInfo e)
        {
            // With no subscribers, nothing is raised and no exception occurs.
            if (OnLocalDownloadStatusChanged != null)
            {
                OnLocalDownloadStatusChanged(sender, e);
            }
        }

        /// <summary>
        /// 远程下载状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RemoteDownloadStatusChanged(object sender, RemoteDownloadStatusEventArgs e)
        {
            // The same no-subscriber rule as DownloadStatusChanged applies here.
            if (OnLocalRemoteDownloadStatusChanged != null)
            {
                OnLocalRemoteDownloadStatusChanged?.Invoke(sender, e);
            }
        }

        /// <summary>
        /// 初始化生存器
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // A null lease keeps the remoting object alive indefinitely, instead of disconnecting
            // it after the default lease expires.
            return null;
        }
    }
}
