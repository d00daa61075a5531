/*
 * Downloads the APK files and the ROM file that a flash workflow needs, then resumes the workflow
 * or reports failure depending on how those downloads end. Run checks the workflow arguments,
 * builds one task item per download URL in a map keyed by URL, and queues each item with the
 * shared download service while holding the workflow's next step. Progress comes back through the
 * download manager's DownloadStatusChanged event, which the constructor subscribes to and Dispose
 * unsubscribes from. The handler stores each event on its task item and then checks for
 * all-success, failure or pause. The task map, a completion flag and a static lock are the state
 * these paths share.
 */
using System;
using evritra.mivenor.service.framework.services.Download;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.common.log;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Linq;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// A workflow step that returns from Run once downloads are queued and finishes its work later
    /// from download status events.
    /// </summary>
    public class DownloadResources : StepBase
    {
        /// <summary>
        /// One entry per download URL. DownloadResult holds the latest status event for that URL
        /// and stays null until the first event arrives.
        /// </summary>
        private class DownloadTaskItem
        {
            public bool IsMainTask { get; set; }
            public string DownloadURL
            {
                get
                {
                    if (DownloadParams != null)
                        return DownloadParams.FileUrl;
                    return string.Empty;
                }
            }
            public DownloadInfo DownloadParams { get; set; }
            public RemoteDownloadStatusEventArgs DownloadResult { get; set; }
        }
       
        /// <summary>
        /// Ensures the all-success transition, which resumes the workflow, happens at most once per
        /// instance.
        /// </summary>
        volatile bool haveHandleDownloadFinished = false;
        /// <summary>
        /// Static, so status handlers of every DownloadResources instance are serialized against
        /// each other, not just those of one instance.
        /// </summary>
        private static readonly object m_downloadControllersLock = new object();
        Guid InstanceID = Guid.Empty;
        public DownloadResources()
            : base()
        {
            InstanceID = System.Guid.NewGuid();
            VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged += new EventHandler<RemoteDownloadStatusEventArgs>(DownloadManager_DownloadStatusChanged);
        }

        /// <summary>
        /// Keyed by download URL, so a later item with the same URL replaces an earlier one and the
        /// count of tracked tasks shrinks.
        /// </summary>
        private Dictionary<string, DownloadTaskItem> taskMapping = new Dictionary<string, DownloadTaskItem>();

        /// <summary>
        /// Returns Success as soon as the downloads are queued. The real outcome is reported later
        /// by the status handler, which calls WorkFlow.Run only after every task succeeds.
        /// </summary>
        public override ExecutionResult Run()
        {
            this.CanCancel = true;
            // Holds the next step so the workflow does not move on while the queued downloads are
            // still running.
            WorkFlow.PauseNextStep();
            OutPut("BusinessKey", "StartDownloading");
            OutPut("ProcessTips", "Start downloading apk file");
            FlashConfig args = (FlashConfig)WorkFlow.WorkflowInfo.Args;
            List<FlashAPKInfo> apks = args.APKsInfo;

            if (apks == null || apks.Count == 0)
            {
                OutPut("BusinessKey", "NoAPKConfigInfo");
                OutPut("ProcessTips", "Can not get apk config info");
                this.CanCancel = true;
                OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
                OutPut("DisplayCurrentView", new DisplayViewParams() { Params = null });
                LogHelper.LogInstance.Debug("Flash failed,Have no apk configs");
                return ExecutionResult.Fail;
            }

            FlashRomInfo romInfo = args.RomInfo;
            if (romInfo == null)
            {
                OutPut("BusinessKey", "NoRomConfigInfo");
                OutPut("ProcessTips", "Can not get rom config info");
                this.CanCancel = true;
                OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.ROMDownloadFailed });
                OutPut("DisplayCurrentView", new DisplayViewParams() { ViewID = "553E87B6-A496-45D7-B878-170918C9565A", Params = Business.TypeEnum.ConnectStatus.WaitForConnect });

                return ExecutionResult.Fail;
            }
            // A fresh map per run, so Cancel and the handler only see the URLs queued by this run.
            this.taskMapping = new Dictionary<string, DownloadTaskItem>();
            ExecutionResult fillApkResult = FillApksTaskItem(apks);
            if (fillApkResult != ExecutionResult.Success)
            {
                return fillApkResult;
            }
            // Filled after the APKs, so a ROM whose URL equals an APK URL overwrites that APK
            // entry and is tracked as the ROM.
            ExecutionResult fillRomResult = FillRomTaskItem(romInfo);
            if (fillRomResult != ExecutionResult.Success)
            {
                return fillRomResult;
            }
            // Queues only after the map is complete, so any event raised for these URLs finds its
            // entry and passes the handler's ContainsKey check.
            foreach (var kvItem in taskMapping)
            {
                VibeFlashContext.SingleInstance.DownloadManager.DownloadService.AddAuto(kvItem.Value.DownloadParams);
            }
            return ExecutionResult.Success;
        }
        private ExecutionResult FillApksTaskItem(List<FlashAPKInfo> apks)
        {
            foreach (FlashAPKInfo apkItem in apks)
            {
                // A cancel is only noticed between APK items. Any items added so far are left in
                // the map and nothing has been queued yet.
                if (this.IsCancel)
                {
                    this.CanCancel = true;
                    OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
                    return ExecutionResult.Fail;
                }
                DownloadInfo downloadInfo = CreateDownloadAPKInfoInstance(apkItem);
                DownloadTaskItem taskItem = new DownloadTaskItem();
                taskItem.DownloadParams = downloadInfo;
                taskItem.IsMainTask = false;
                taskItem.DownloadResult = null;
                // The dictionary indexer throws on a null key, so every item's DownloadParams must
                // yield a non-null FileUrl.
                taskMapping[taskItem.DownloadURL] = taskItem;
            }
            return ExecutionResult.Success;
        }
        private ExecutionResult FillRomTaskItem(FlashRomInfo romInfo)
        {
            // The ROM is the only item marked IsMainTask and the only one with ShowInUI set.
            DownloadInfo downloadInfo = CreateDownloadRomInfo(romInfo);
            downloadInfo.ShowInUI = true;
            DownloadTaskItem taskItem = new DownloadTaskItem();
            taskItem.DownloadParams = downloadInfo;
            taskItem.DownloadResult = null;
            taskItem.IsMainTask = true;
            taskMapping[taskItem.DownloadURL] = taskItem;
            return ExecutionResult.Success;
        }
        public override void Dispose()
        {
            // Removes the handler registered in the constructor so the singleton manager no longer
            // holds this step through the event.
            VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= DownloadManager_DownloadStatusChanged;
            base.Dispose();
        }
        /// <summary>
        /// Stops every URL in the current map, whatever its state, then reports the failure as an
        /// APK download failure and shows the wait-for-connect view.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            foreach (var kvItem in this.taskMapping)
            {
                VibeFlashContext.SingleInstance.DownloadManager.DownloadService.Stop(kvItem.Key);
            }
            this.CanCancel = true;
            OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
            OutPut("DisplayCurrentView", new DisplayViewParams() { ViewID = "553E87B6-A496-45D7-B878-170918C9565A", Params = Business.TypeEnum.ConnectStatus.WaitForConnect });
            LogHelper.LogInstance.Debug("Flash failed,Flash canceled");
        }

        private DownloadInfo CreateDownloadAPKInfoInstance(FlashAPKInfo apkInfo)
        {
            return new DownloadInfo()
            {
                FileSize = apkInfo.FileSize,
                MD5 = apkInfo.MD5,
                DownloadUrl = CreateDownloadUrlWithToken(apkInfo.DownloadURL),
                FileType = "APK"
            };
        }
        private DownloadInfo CreateDownloadRomInfo(FlashRomInfo romInfo)
        {
            return new DownloadInfo()
            {
                FileSize = romInfo.FileSize,
                MD5 = romInfo.MD5,
                DownloadUrl = romInfo.DownloadURL,
                ShowInUI = true,
                FileType = "ROM"
            };
        }

        /// <summary>
        /// Returns the source URL unchanged.
        /// </summary>
        private string CreateDownloadUrlWithToken(string sourceUrl)
        {
            return sourceUrl;
        }

        /// <summary>
        /// Download status change handler from DownloadManager
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DownloadManager_DownloadStatusChanged(object sender, RemoteDownloadStatusEventArgs e)
        {
            lock (m_downloadControllersLock)
            {
                // Ignores events after disposal or a cancel, events for URLs this step did not
                // queue, and events that arrive while no device is connected or the connected
                // model differs from Args.
                if (this.IsDisposed || this.IsCancel || !taskMapping.ContainsKey(e.FileUrl) ||
                    ApplicationClass.Instance.FlashOperateCommand.CurrentDevice == null ||
                    ApplicationClass.Instance.FlashOperateCommand.CurrentDevice.Device == null ||
                    Args != ApplicationClass.Instance.FlashOperateCommand.CurrentDevice.Device.ModelName)
                    return;
                // The status is recorded before the switch so that the success count taken below
                // already includes this event.
                taskMapping[e.FileUrl].DownloadResult = e;
                switch (e.Status)
                {
                    // Progress states only update the recorded status. Any status not listed in
                    // the switch is also just recorded.
                    case DownloadStatus.Downloading:
                    case DownloadStatus.Idle:
                    case DownloadStatus.Started:
                        break;
                    case DownloadStatus.Completed:
                    case DownloadStatus.Verifying:
                    case DownloadStatus.VerifyCompleted:
                    case DownloadStatus.Finished:
                    case DownloadStatus.AlreadyFinished:
                        // Verifying counts as success here, so the workflow can resume before
                        // verification ends.
                        HandleDownloadSuccessStatus();
                        break;

                    case DownloadStatus.VerifyFailed:
                    case DownloadStatus.SpaceLack:
                    case DownloadStatus.MissingURL:
                    case DownloadStatus.RequestFailed:
                    case DownloadStatus.IncompleteFile:
                    case DownloadStatus.DownLoadFailed:
                    case DownloadStatus.NoTaskFound:
                    case DownloadStatus.DownloadSucessFailToMove:
                    case DownloadStatus.VerifyFailedWithRepeat:
                    case DownloadStatus.VerifyFailedWithInComplete:
                    case DownloadStatus.VerifyFailedWithFileDeleted:
                    case DownloadStatus.NetSpeedSlow:
                    case DownloadStatus.Failed:
                    case DownloadStatus.UnzipFailed:
                    case DownloadStatus.Cancelled:
                        HandleDownloadFailedStatus(e);
                        break;
                    case DownloadStatus.Paused:
                    case DownloadStatus.NetConnecting:
                        HandleDownloadPauseStatus(e);
                        break;
                }
            }
        }

        /// <summary>
        /// Counts the tasks whose latest event is one of the five success statuses; tasks with no
        /// event yet have a null DownloadResult and are not counted. For example, with 3 tasks, 2
        /// Finished and 1 still Downloading give 2 of 3 and nothing happens. When the third reports
        /// Completed the count is 3 of 3 and the workflow resumes.
        /// </summary>
        private void HandleDownloadSuccessStatus()
        {
            int successTaskCount = this.taskMapping.Where(
                (m) => (m.Value.DownloadResult != null &&
                (m.Value.DownloadResult.Status == DownloadStatus.Completed || m.Value.DownloadResult.Status == DownloadStatus.Verifying || m.Value.DownloadResult.Status == DownloadStatus.VerifyCompleted
                || m.Value.DownloadResult.Status == DownloadStatus.Finished || m.Value.DownloadResult.Status == DownloadStatus.AlreadyFinished))
            ).Count();
            int totalCount = this.taskMapping.Count;
            // Run from the handler under the static lock, so the flag test and set cannot
            // interleave with another event of any instance.
            if (successTaskCount == totalCount && !haveHandleDownloadFinished)//StartToFlash
            {
                haveHandleDownloadFinished = true;
                LogHelper.LogInstance.Debug<DownloadResources>(string.Format("Hand download success status:[SuccessCount:{0}][TotalCount:{1}]", successTaskCount,totalCount));
                this.CanCancel = true;
                // Resumes the workflow held by PauseNextStep in Run.
                WorkFlow.Run();
                OutPut("FinishDownload", "AllSuccess");
            }
        }
        /// <summary>
        /// Stops the other tasks that are still active and reports which kind of file failed.
        /// Nothing here stops it from running again for each later failure event.
        /// </summary>
        private void HandleDownloadFailedStatus(RemoteDownloadStatusEventArgs info)
        {
            // Taken while the handler already holds the static lock, so both locks are held here.
            lock (this)
            {
                foreach (var kvItem in this.taskMapping)
                {
                    // Reads the status on DownloadParams, not the recorded event. Only tasks still
                    // Downloading, Idle or Started are stopped.
                    if (kvItem.Value.DownloadParams.Status == DownloadStatus.Downloading || kvItem.Value.DownloadParams.Status == DownloadStatus.Idle || kvItem.Value.DownloadParams.Status == DownloadStatus.Started)
                    {
                        VibeFlashContext.SingleInstance.DownloadManager.DownloadService.Stop(kvItem.Key);
                    }
                }
                // The event's URL is known to be in the map because the handler checked
                // ContainsKey. A failed ROM reports ROMDownloadFailed and any other file reports
                // APKDownloadFailed.
                FailedType failedType = taskMapping[info.FileUrl].DownloadParams.FileType == "ROM" ? FailedType.ROMDownloadFailed : FailedType.APKDownloadFailed;
                this.CanCancel = true;
                OutPut("FlashFailed", new FlashFailMessage() { FailedType = failedType });
                OutPut("FinishDownload", "ManaySuccess");
                OutPut("DisplayCurrentView", new DisplayViewParams() { Params = null });
            }

        }
        /// <summary>
        /// Only tells the UI that downloading is paused. No task is stopped and the recorded status
        /// stays Paused or NetConnecting until the next event.
        /// </summary>
        private void HandleDownloadPauseStatus(RemoteDownloadStatusEventArgs info)
        {
            lock (this)
            {
                this.CanCancel = true;
                OutPut("DownloadPause", null);
            }
        }

        /// <summary>
        /// Check whether have finished download process,Do not allow call this function
        /// in HandleSuccessStatus/HandleFailedStatus..functions
        /// Flag variable haveHandleDownloadFinished is used to guarantee this function only run once
        /// </summary>
        private void DownloadFinishedCheck()
        {
            Debug.WriteLine("DownloadFinishedCheck() entered;");
            lock (this)
            {
                // A task counts as finished once it has an event that is neither Idle nor
                // Downloading, so Started, Paused and failure statuses all count.
                int finishedCount = this.taskMapping.Where(
                    (m) => (m.Value.DownloadResult != null &&
                    m.Value.DownloadResult.Status != DownloadStatus.Idle &&
                    m.Value.DownloadResult.Status != DownloadStatus.Downloading)
                ).Count();
                int totalCount = this.taskMapping.Count;

                Debug.WriteLine("finishedCount:" + finishedCount + "  totalCount:" + totalCount);
                if (finishedCount == totalCount)
                {
                    if (haveHandleDownloadFinished)
                    {
                        Debug.WriteLine("Have return,haveHandleDownloadFinished:" + haveHandleDownloadFinished.ToString());
                        return;
                    }
                    Debug.WriteLine("haveHandleDownloadFinished:" + haveHandleDownloadFinished.ToString());
                    haveHandleDownloadFinished = true;
                    // Removing a newly built delegate works because delegate equality compares
                    // target and method, so this removes the handler added in the constructor.
                    VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= new EventHandler<RemoteDownloadStatusEventArgs>(DownloadManager_DownloadStatusChanged);
                    // Stricter than HandleDownloadSuccessStatus because Verifying is not counted.
                    // Example: 2 Completed and 1 VerifyFailed out of 3 gives the partial branch.
                    int downloadSuccessfulCount = this.taskMapping.Where((m) => m.Value.DownloadResult.Status == DownloadStatus.Completed || m.Value.DownloadResult.Status == DownloadStatus.VerifyCompleted).Count();
                    // Every DownloadResult is non-null here because the finished count equals the
                    // total, so reading .Status without a null check cannot throw.
                    if (downloadSuccessfulCount == totalCount)
                    {
                        this.CanCancel = true;
                        WorkFlow.Run();
                        OutPut("FinishDownload", "AllSuccess");
                    }
                    else if (downloadSuccessfulCount >= 1)
                    {
                        this.CanCancel = true;
                        OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
                        OutPut("FinishDownload", "ManaySuccess");
                        OutPut("DisplayCurrentView", new DisplayViewParams() { Params = null });
                    }
                    else
                    {
                        this.CanCancel = true;
                        OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
                        OutPut("FinishDownload", "AllFail");
                        OutPut("DisplayCurrentView", new DisplayViewParams() { Params = null });
                    }
                }
            }
        }

        /// <summary>
        /// External can call this method to release DownloadStatusChanged handler
        /// </summary>
        public void FreeDownloadStatusChangedHandler()
        {
            // Uses the same finished rule as DownloadFinishedCheck but takes no lock. With an
            // empty map, 0 equals 0, so the handler is removed at once.
            int finishedCount = this.taskMapping.Where(
                    (m) => (m.Value.DownloadResult != null &&
                    m.Value.DownloadResult.Status != DownloadStatus.Idle &&
                    m.Value.DownloadResult.Status != DownloadStatus.Downloading)
                ).Count();
            int totalCount = this.taskMapping.Count;
            // While any task is Idle, Downloading or has no event yet, the handler stays
            // subscribed so that task's later events are still handled.
            if (finishedCount == totalCount)
            {
                VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= new EventHandler<RemoteDownloadStatusEventArgs>(DownloadManager_DownloadStatusChanged);
            }
        }
    }
}
