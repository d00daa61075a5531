/*
 * Installs the APKs listed in the workflow's FlashConfig onto the connected device through adb. It
 * first uninstalls the com.evritra.smarttool package, then tries each APK file in turn, stopping
 * at the first install whose output lacks "fail" and reporting success with the step's percent. A
 * missing local file, cancellation or disposal ends the step with Fail. If every APK fails, or an
 * output contains "timeout", one InstallAPKFailed message is sent.
 */
using System;
using System.Threading;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.devicelistener.AdbAdptor;
using evritra.mivenor.service.framework.services.Download;
using evritra.mivenor.service.evrirex.vibeflash.Adb;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.evrirex.vibeflash.common;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class InstallAPK : StepBase
    {
        public override ExecutionResult Run()
        {
            var apks = ((FlashConfig)this.WorkFlow.WorkflowInfo.Args).APKsInfo;
            // An absent or empty APK list fails without sending any FlashFailed message.
            if (apks == null || apks.Count == 0)
            {
                return ExecutionResult.Fail;
            }
            // Removes any installed copy first, with a 60 000 ms timeout; its output is not
            // checked, so a package that is not installed does not stop the step.
            AdbCmdRunner.ExecuteAdbCommand(new AdbCommand($"uninstall \"{"com.evritra.smarttool"}\"").WithTimeout(1000 * 60), true);//remove  package
            Thread.Sleep(2000);
            foreach (var apk in apks)
            {
                if (this.IsCancel)
                {
                    return ExecutionResult.Fail;
                }

                // Maps the APK's download URL to the local file the download service keeps for it.
                string filePath = VibeFlashContext.SingleInstance.DownloadManager.DownloadService.GetFilePath(apk.DownloadURL);
                if (!GlobalFun.Exists(filePath))
                {
                    LogHelper.LogInstance.Debug(string.Format("Apk not exist,flash failed:{0}", filePath));
                    this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.InstallAPKFailed });
                    return ExecutionResult.Fail;
                }
                // -r reinstalls over an existing package; lowercasing and trimming the output
                // makes the substring checks below case-insensitive.
                var result = AdbCmdRunner.ExecuteAdbCommand(new AdbCommand($"install -r \"{filePath}\"").WithTimeout(1000 * 60), true);
                result = result.ToLower().Trim();
                // Checks cancel again because the install may have run for up to a minute. Cancel has
                // already reported the failure.
                if (this.IsCancel)
                {
                    return ExecutionResult.Fail;
                }
                if (this.IsDisposed)
                {
                    return ExecutionResult.Fail;
                }
                // A timeout stops trying the remaining APKs and falls through to the single
                // failure report.
                if (result.Contains("timeout"))
                {
                    break;
                }
                // Any output without "fail" counts as success and returns at once, so later APKs
                // in the list are not installed.
                if (!result.ToLower().Contains("fail"))
                {
                    LogHelper.LogInstance.Debug(string.Format("APK install response:[{0}] install success", result));
                    this.OutPut("StepPercent", Percent);
                    return ExecutionResult.Success;
                }
                else
                {
                    LogHelper.LogInstance.Debug(string.Format("APK install response:[{0}] install fail", result));
                }

            }

            this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.InstallAPKFailed });

            return ExecutionResult.Fail;
        }
        /// <summary>
        /// Does nothing once disposed; otherwise sets the flag that Run checks before and after
        /// each install, and reports the failure itself.
        /// </summary>
        public override void Cancel()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Cancel();
            this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.InstallAPKFailed });
        }
    }
}
