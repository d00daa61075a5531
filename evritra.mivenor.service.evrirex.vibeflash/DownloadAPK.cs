//-------|---------|---------|---------|---------|---------|---------|---------|---------|---------|---------|--------|
//       7         6         5         4         3         2         1        /         1         2         3        7
//*************************************************************
//-* [FileName]DownloadAPK.cs
//-* [Description]Download the apk file.
//-* [Function List]
//-*      DownloadAPK()
//-*      Run()
//-*      CreateDownloadAPKInfoInstance()
//-*      DownloadManager_DownloadStatusChanged()
//-*      HandleDownloadSuccessStatus()
//-*      DownloadFinishedCheck()
//-*
//-
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Diagnostics;
using System;
using evritra.mivenor.service.framework.services.Download;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.evrirex.vibeflash;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.common.log;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// Download the apk file.
    /// </summary>
    public class DownloadAPK : StepBase
    {
        /// <summary>
        /// Set the first time every queued item has reported a finished status, so that later
        /// status events for the same batch return without reporting the outcome again; it is only
        /// written inside lock (this).
        /// </summary>
        volatile bool haveHandleDownloadFinished = false;
        Guid InstanceID = Guid.Empty;
        static readonly object m_downloadControllersLock = new object();

        /// <summary>
        /// Map for task and download task.
        /// </summary>
        private Dictionary<DownloadInfo, RemoteDownloadStatusEventArgs> taskMapping =
    new Dictionary<DownloadInfo, RemoteDownloadStatusEventArgs>();
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadAPK"/> class.
        /// </summary>
        public DownloadAPK()
        {
            InstanceID = Guid.NewGuid();
        }

        /// <summary>
        /// The boss will call this method to run this step.
        /// </summary>
        /// <returns>ExecutionResult</returns>
        public override ExecutionResult Run()
        {
            // PauseNextStep keeps the workflow from moving on when Run returns Success, because
            // the downloads are still running then; DownloadFinishedCheck resumes it with
            // WorkFlow.Run() only when every item succeeded.
            CanCancel = true;
            WorkFlow.PauseNextStep();
            OutPut("BusinessKey", "StartDownloading");
            OutPut("ProcessTips", "Start downloading apk file");
            // Args is cast directly, so an Args of another type throws InvalidCastException here
            // instead of taking the failure path below.
            List<FlashAPKInfo> apkInfos = ((FlashConfig)WorkFlow.WorkflowInfo.Args).APKsInfo;
            // With no APK entries nothing would be queued, so no status event would ever arrive to
            // end the step; it fails at once instead.
            if (apkInfos == null || apkInfos.Count == 0)
            {
                OutPut("BusinessKey", "NoAPKConfigInfo");
                OutPut("ProcessTips", "Can not get apk config info");
                CanCancel = true;
                OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
                OutPut("DisplayCurrentView", new DisplayViewParams() { Params = null });
                LogHelper.LogInstance.Debug("Flash failed,Have no apk configs");
                return ExecutionResult.Fail;
            }

            // The handler is attached before any item is queued, so no status event for these
            // items is missed.
            VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged += DownloadManager_DownloadStatusChanged;
            Thread.Sleep(1000);
            // Status events wait on the lock until every item is queued, so the finish check
            // counts them all.
            lock (this)
            {
                foreach (FlashAPKInfo apkInfo in apkInfos)
                {
                    // Cancellation is checked between items: items queued earlier stay queued, and
                    // the handler stays attached until Cancel or Dispose removes it.
                    if (IsCancel)
                    {
                        CanCancel = true;
                        OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
                        return ExecutionResult.Fail;
                    }
                    DownloadInfo downloadItem = CreateDownloadAPKInfoInstance(apkInfo);
                    // A null value marks an item that has not reported yet; DownloadFinishedCheck
                    // counts it as unfinished, so the batch cannot finish while any item is still
                    // silent.
                    taskMapping[downloadItem] = null;
                    VibeFlashContext.SingleInstance.DownloadManager.DownloadService.AddAuto(downloadItem);
                }
            }
            // Success here means only that the downloads were queued; the real outcome is reported
            // later from the status handler.
            return ExecutionResult.Success;
        }

        /// <summary>
        /// Dispose this step.
        /// </summary>
        public override void Dispose()
        {
            // Detaching the handler stops further status events for this step; the handler also
            // checks IsDisposed for an event already in flight.
            VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= DownloadManager_DownloadStatusChanged;
            base.Dispose();
        }

        /// <summary>
        /// Cancel This step.
        /// </summary>
        public override void Cancel()
        {
            // Cancel detaches the handler before reporting the failure, so a late download status
            // cannot also run the finish check and resume the workflow.
            base.Cancel();
            VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= DownloadManager_DownloadStatusChanged;
            CanCancel = true;
            OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
            OutPut("DisplayCurrentView", new DisplayViewParams()
            {
                ViewID = "553E87B6-A496-45D7-B878-170918C9565A",
                Params = TypeEnum.ConnectStatus.WaitForConnect
            });
            LogHelper.LogInstance.Debug("Flash failed,Flash canceled");
        }

        /// <summary>
        /// Copies size, MD5 and URL from the config entry; a new DownloadInfo is made for each
        /// entry, even when two entries share a URL.
        /// </summary>
        private DownloadInfo CreateDownloadAPKInfoInstance(FlashAPKInfo apkInfo)
        {
            return new DownloadInfo()
            {
                FileSize = apkInfo.FileSize,
                MD5 = apkInfo.MD5,
                DownloadUrl = CreateDownloadUrlWithToken(apkInfo.DownloadURL)
            };
        }

        /// <summary>
        /// Returns the URL unchanged.
        /// </summary>
        private string CreateDownloadUrlWithToken(string sourceUrl)
        {
            return sourceUrl;
        }

        private void DownloadManager_DownloadStatusChanged(object sender, RemoteDownloadStatusEventArgs e)
        {
            // Events after disposal are ignored, because this step's outputs and workflow are no
            // longer in use.
            if (IsDisposed)
            {
                return;
            }
            lock (this)
            {
                // The keys are copied with ToList so that values can be replaced while looping.
                foreach (var item in taskMapping.Keys.ToList())
                {
                    // Every queued item whose FileUrl matches gets this event, so two items with
                    // the same URL always share the same latest status.
                    if (item.FileUrl.Equals(e.FileUrl))
                    {
                        taskMapping[item] = e;
                    }
                }
            }

            // Only the terminal statuses listed here run the finish check; any other status is
            // just recorded above and changes no count.
            switch (e.Status)
            {
                case DownloadStatus.Canceled:
                    DownloadFinishedCheck();
                    break;
                case DownloadStatus.Success:
                    HandleDownloadSuccessStatus();
                    break;
                case DownloadStatus.FileError:
                    DownloadFinishedCheck();
                    break;
                case DownloadStatus.Error:
                    DownloadFinishedCheck();
                    break;
                case DownloadStatus.ServerError:
                    DownloadFinishedCheck();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the status of the downlaod success.
        /// </summary>
        private void HandleDownloadSuccessStatus()
        {
            // Success takes the same path as the other terminal statuses; the split between
            // all-success and partial success happens in DownloadFinishedCheck.
            DownloadFinishedCheck();
        }

        /// <summary>
        /// Downloads the finished check.
        /// </summary>
        private void DownloadFinishedCheck()
        {
            Debug.WriteLine("DownloadFinishedCheck() entered;");
            lock (this)
            {
                // An item counts as finished once it has an event whose status is neither Unknown
                // nor InQueue. Example: three items, two Success and one Error, give finishedCount
                // 3, equal to totalCount 3.
                int finishedCount = taskMapping.Where(m => m.Value != null &&
                    m.Value.Status != DownloadStatus.Unknown &&
                    m.Value.Status != DownloadStatus.InQueue)
                    .Count();
                int totalCount = taskMapping.Count;
                Debug.WriteLine("finishedCount:" + finishedCount + "  totalCount:" + totalCount);
                if (finishedCount == totalCount)
                {
                    // Several terminal events can run this check after the batch is complete; only
                    // the first one reports the outcome.
                    if (haveHandleDownloadFinished)
                    {
                        Debug.WriteLine("Have return,haveHandleDownloadFinished:" + haveHandleDownloadFinished.ToString());
                        return;
                    }

                    Debug.WriteLine("haveHandleDownloadFinished:" + haveHandleDownloadFinished.ToString());
                    haveHandleDownloadFinished = true;
                    // Detached inside the lock, so no later event can change taskMapping while the
                    // outcome is being worked out.
                    VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= DownloadManager_DownloadStatusChanged;
                    // m.Value cannot be null here, because every item was just counted as
                    // finished, and being finished needs a non-null value.
                    int successCount = taskMapping.Where(m => m.Value.Status == DownloadStatus.Success).Count();
                    if (successCount == totalCount)
                    {
                        CanCancel = true;
                        // The workflow paused in Run is resumed before FinishDownload is sent.
                        WorkFlow.Run();
                        OutPut("FinishDownload", "AllSuccess");
                        // Run Next Step
                        return;
                    }
                    // Partial success still fails the flash. In the example above, successCount 2
                    // out of 3 takes this branch and outputs "ManaySuccess".
                    if (successCount >= 1)
                    {
                        CanCancel = true;
                        OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
                        OutPut("FinishDownload", "ManaySuccess");
                        OutPut("DisplayCurrentView", new DisplayViewParams() { Params = null });
                    }
                    else
                    {
                        CanCancel = true;
                        OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
                        // With no successes, for example three Error events, the failure is
                        // reported as "AllFail".
                        OutPut("FinishDownload", "AllFail");
                        OutPut("DisplayCurrentView", new DisplayViewParams() { Params = null });
                    }
                }
            }
        }
    }
}
