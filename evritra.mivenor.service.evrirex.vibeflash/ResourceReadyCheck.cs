/*
 * A workflow step that checks whether every APK resource and the ROM named in the workflow's
 * FlashConfig already exist as local files at the paths the download service gives for their URLs.
 * Run reads the config from the workflow's Args. It fails early, with a failure message and view
 * outputs, when APK entries or ROM info are missing. Otherwise it checks the APKs, then the ROM,
 * publishes the boolean outcome and returns Success or Fail. Cancel publishes its own failure
 * message and view switch.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.evrirex.vibeflash;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.evrirex.vibeflash.Device;
using evritra.mivenor.service.evrirex.vibeflash.common;
using System;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class ResourceReadyCheck : StepBase
    {
        private Guid InstanceID = Guid.Empty;
        /// <summary>
        /// Each instance gets a fresh identifier at construction.
        /// </summary>
        public ResourceReadyCheck() : base()
        {
            this.InstanceID = Guid.NewGuid();
        }

        public override ExecutionResult Run()
        {
            this.CanCancel = true;
            // The next step is held before any check runs.
            this.WorkFlow.PauseNextStep();
            this.OutPut("BusinessKey", "ResourceReadlyChecking");
            // Args is the FlashConfig built by ResourceReadyCheckWorkflowLoader.
            FlashConfig info = (FlashConfig)this.WorkFlow.WorkflowInfo.Args;
            // A null list and an empty list are handled alike; the loader leaves APKsInfo null
            // when the server lists no resources.
            if (info.APKsInfo == null || info.APKsInfo.Count == 0)
            {
                this.OutPut("BusinessKey", "NoAPKConfigInfo");
                this.OutPut("ProcessTips", "Can not get apk config info");
                this.CanCancel = true;
                this.OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
                // Unlike the ROM branch, no ViewID is set here.
                this.OutPut("DisplayCurrentView", new DisplayViewParams() { Params = null });
                LogHelper.LogInstance.Debug("Flash failed,Have no apk configs");
                return ExecutionResult.Fail;
            }
            // A missing ROM is reported as ROMDownloadFailed with a WaitForConnect view, and no
            // debug line is logged.
            if (info.RomInfo == null)
            {
                this.OutPut("BusinessKey", "NoRomConfigInfo");
                this.OutPut("ProcessTips", "Can not get rom config info");
                this.CanCancel = true;
                this.OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.ROMDownloadFailed });
                this.OutPut("DisplayCurrentView", new DisplayViewParams() { ViewID = "553E87B6-A496-45D7-B878-170918C9565A", Params = evritra.mivenor.service.evrirex.vibeflash.Business.TypeEnum.ConnectStatus.WaitForConnect });
                return ExecutionResult.Fail;
            }

            bool result = true;

            // The loop stops at the first missing APK, and the ROM is checked only when all APKs
            // exist, so false means at least one file is absent.
            foreach (FlashAPKInfo item in info.APKsInfo)
            {
                if (!FileExists(item.DownloadURL))
                {
                    result = false;
                    break;
                }
            }
            if (result)
            {
                result = FileExists(info.RomInfo.DownloadURL);
            }
            // The outcome is published under this key on both success and failure.
            OutPut("ReaourceReadlyCheck", result);
            return result ? ExecutionResult.Success : ExecutionResult.Fail;
        }

        /// <summary>
        /// Readiness depends on the path the download service maps the URL to, not on the
        /// LocalFullName stored in the config.
        /// </summary>
        private bool FileExists(string url)
        {
            return GlobalFun.Exists(VibeFlashContext.SingleInstance.DownloadManager.DownloadService.GetFilePath(url));
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Cancel()
        {
            base.Cancel();
            this.CanCancel = true;
            // Cancellation always reports APKDownloadFailed, whatever stage the check had reached.
            this.OutPut("FlashFailed", new FlashFailMessage() { FailedType = FailedType.APKDownloadFailed });
            this.OutPut("DisplayCurrentView", new DisplayViewParams() { ViewID = "553E87B6-A496-45D7-B878-170918C9565A", Params = evritra.mivenor.service.evrirex.vibeflash.Business.TypeEnum.ConnectStatus.WaitForConnect });
            LogHelper.LogInstance.Debug("Flash failed,Flash canceled");
        }
    }
}
