/*
 * Downloads the ROM named in the workflow's FlashConfig as one step. Run reports zero progress,
 * pauses the workflow, subscribes to the shared download manager's status event and queues the
 * download, then returns Success while the download continues. The status handler finishes the
 * step later: on success it reports 100 percent and resumes the workflow once, and on a failure
 * status it emits a FlashFailed message of the matching type and clears the view. The success
 * path, the failure paths and Cancel all unsubscribe the handler, so later downloads on the same
 * manager no longer reach this step.
 */
using System;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.download.DownloadUnity;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.services.Download;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.evrirex.vibeflash.Business.TypeEnum;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.evrirex.vibeflash.DownloadFlashFile;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class DownloadRom : StepBase
    {
        private string m_romLocalFullName = String.Empty;
        /// <summary>
        /// Set inside the lock in HandleDownloadSuccessStatus so that repeated or concurrent
        /// Success events resume the workflow only once.
        /// </summary>
        private volatile bool HaveRunNextStep = false;

        public override ExecutionResult Run()
        {
            // Starts the progress display at 0 percent with no speed text;
            // HandleDownloadSuccessStatus later sends the matching 100 percent.
            DownloadPercentInfo info = new DownloadPercentInfo();
            info.DownloadPercent = 0;
            info.DownloadSpeed = string.Empty;
            OutPut("DownloadProgress", info);

            this.CanCancel = true;

            // Holds the workflow while the file downloads; HandleDownloadSuccessStatus resumes it.
            this.WorkFlow.PauseNextStep();

            this.OutPut("DisplayCurrentView", new DisplayViewParams() { Params = null });

            this.OutPut("BusinessKey", "StartDownloading");
            this.OutPut("ProcessTips", "Start downloading rom file");

            // The cast assumes the workflow arguments are a FlashConfig; any other type throws
            // InvalidCastException here.
            FlashRomInfo romInfo = ((FlashConfig)this.WorkFlow.WorkflowInfo.Args).RomInfo;

            m_romLocalFullName = romInfo?.LocalFullName;

            // Without ROM info the step fails before subscribing, so no handler is left attached,
            // and the view identified by the GUID is shown with WaitForConnect.
            if (romInfo == null)
            {
                this.OutPut("BusinessKey", "NoRomConfigInfo");
                this.OutPut("ProcessTips", "Can not get rom config info");
                this.CanCancel = true;
                this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.ROMDownloadFailed });
                this.OutPut("DisplayCurrentView", new DisplayViewParams { ViewID = "553E87B6-A496-45D7-B878-170918C9565A", Params = ConnectStatus.WaitForConnect });
                return ExecutionResult.Fail;
            }

            // The handler is attached before the download is queued, so a status raised as soon as
            // AddAuto runs is not missed.
            VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged += DownloadManager_DownloadStatusChanged;

            VibeFlashContext.SingleInstance.DownloadManager.DownloadService.AddAuto(CreateDownloadRomInfo(romInfo));

            // Success here means only that the download was queued; the real outcome arrives
            // through DownloadManager_DownloadStatusChanged.
            return ExecutionResult.Success;
        }

        private void DownloadManager_DownloadStatusChanged(object sender, RemoteDownloadStatusEventArgs e)
        {
            // Statuses not listed below do nothing and leave the handler attached, so the step
            // keeps waiting.
            switch (e.Status)
            {
                case DownloadStatus.Success:
                    this.HandleDownloadSuccessStatus();
                    break;
                case DownloadStatus.MD5Failed:
                    this.CanCancel = true;
                    this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.ROMDownloadMD5CheckFailed });
                    this.HandleDownloadFailedStatus();
                    break;
                case DownloadStatus.DiskOutOfSpace:
                    this.CanCancel = true;
                    this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.ROMDownloadNotEnoughDiskSpace });
                    this.HandleDownloadFailedStatus();
                    break;
                case DownloadStatus.FileNotFound:
                    this.CanCancel = true;
                    this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.ROMDownloadNotFoundFile });
                    this.HandleDownloadFailedStatus();
                    break;
                case DownloadStatus.UrlParseFailed:
                case DownloadStatus.Failed:
                case DownloadStatus.AbnormalFailed:
                // WaitingMD5 and Expired are reported the same way as a generic failure, as
                // ROMDownloadFailed.
                case DownloadStatus.WaitingMD5:
                case DownloadStatus.Expired:
                    this.CanCancel = true;
                    this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.ROMDownloadFailed });
                    this.HandleDownloadFailedStatus();
                    break;
            }
        }

        /// <summary>
        /// Sets the base cancel flag, detaches the status handler, reports a ROM download failure
        /// and returns the view to waiting for a connection.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= DownloadManager_DownloadStatusChanged;
            this.CanCancel = true;
            this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.ROMDownloadFailed });
            OutPut("DisplayCurrentView", new DisplayViewParams { ViewID = "553E87B6-A496-45D7-B878-170918C9565A", Params = ConnectStatus.WaitForConnect });
        }

        /// <summary>
        /// Copies only size, MD5 and URL from the ROM info into a new download request, with
        /// ShowInUI set.
        /// </summary>
        private DownloadInfo CreateDownloadRomInfo(FlashRomInfo romInfo)
        {
            return new DownloadInfo()
            {
                FileSize = romInfo.FileSize,
                MD5 = romInfo.MD5,
                DownloadUrl = romInfo.DownloadURL,
                ShowInUI = true,
            };
        }

        private void HandleDownloadSuccessStatus()
        {
            DownloadPercentInfo info = new DownloadPercentInfo();
            info.DownloadPercent = 100;
            info.DownloadSpeed = string.Empty;
            OutPut("DownloadProgress", info);
            // The lock serialises concurrent Success events; unsubscribing inside it stops further
            // events from reaching this step after the first one.
            lock (this)
            {
                if (!HaveRunNextStep)
                {
                    HaveRunNextStep = true;
                    VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= DownloadManager_DownloadStatusChanged;
                    // Resumes the workflow that Run paused, so it moves on to the next step.
                    WorkFlow.Run();
                }
            }
        }

        private void HandleDownloadFailedStatus()
        {
            VibeFlashContext.SingleInstance.DownloadManager.DownloadStatusChanged -= DownloadManager_DownloadStatusChanged;
            this.OutPut("DisplayCurrentView", new DisplayViewParams { Params = null });
        }
    }
}
