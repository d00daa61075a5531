/*
 * An update step that pushes the downloaded ROM to the phone with adb, as update.zip in the
 * configured folder. It reports through OutPut: ProcessTips before the push, StepPercent on
 * success, and FlashFailed with TransferFailed when the file is missing, adb exits with a non-zero
 * code, or the step is cancelled.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.evrirex.vibeflash.common;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// Pushes the downloaded ROM into the update config's push folder on the phone, as the
    /// update.zip that the update app installs.
    /// </summary>
    public class PushRom : StepBase
    {
        public override ExecutionResult Run()
        {
            // The workflow's Args must be a FlashConfig, or this cast throws.
            FlashConfig config = (FlashConfig)this.WorkFlow.WorkflowInfo.Args;
            // The local path is found from the download address the same way the download service
            // stored it.
            string filePath = VibeFlashContext.SingleInstance.DownloadManager.DownloadService.GetFilePath(config.RomInfo.DownloadURL);
            if (!GlobalFun.Exists(filePath))
            {
                LogHelper.LogInstance.Debug(string.Format("Rom not exist,flash failed:{0}", filePath));
                this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.TransferFailed });
                return ExecutionResult.Fail;
            }
            // Trimming avoids a double slash: both "/sdcard/" and "/sdcard" give
            // "/sdcard/update.zip".
            string target = config.DeviceInfo.PushRomPath.TrimEnd('/') + "/update.zip";
            this.OutPut("ProcessTips", "Transferring the update to the phone");
            // Quotes keep paths that contain spaces as single adb arguments; the call waits until
            // adb exits.
            int exitCode = AdbCmdRunner.ExecuteAdbCommandReturnExitCode(AdbCmdRunner.FormAdbCommand("push", "\"" + filePath + "\"", "\"" + target + "\""));
            // A push that was cancelled sends no FlashFailed here, because Cancel has already sent
            // one.
            if (this.IsCancel || this.IsDisposed)
            {
                return ExecutionResult.Fail;
            }
            if (exitCode != 0)
            {
                LogHelper.LogInstance.Debug(string.Format("Push rom to {0} failed, exit code {1}", target, exitCode));
                this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.TransferFailed });
                return ExecutionResult.Fail;
            }
            this.OutPut("StepPercent", Percent);
            return ExecutionResult.Success;
        }

        public override void Cancel()
        {
            // A disposed step sends nothing.
            if (this.IsDisposed)
            {
                return;
            }
            base.Cancel();
            this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.TransferFailed });
        }
    }
}
