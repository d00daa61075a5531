/*
 * Launches the smart-tool app's main activity with adb's am start, passing the string from
 * RSAGenerator.EncryptString as the indata extra, with a timeout of -1. A null or empty reply, or
 * one containing "fail" in any letter case, emits InstallAPKFailed and fails the step; otherwise
 * the step reports its percent and succeeds.
 */
using System;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.services.Download;
using evritra.mivenor.service.evrirex.vibeflash.Adb;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.evrirex.vibeflash.common;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class StartRecoveryAPK : StepBase
    {
        public override ExecutionResult Run()
        {
            string EncryptedString = RSAGenerator.EncryptString();
            string cmdResult = AdbCmdRunner.ExecuteAdbCommand(
                AdbCmdRunner.FormAdbShellCommand(false,
                "am", // am
                "start",
                "--es indata " + EncryptedString,
                "-n com.evritra.smarttool/.MainActivity")
                .WithTimeout(-1)
                , true);
            LogHelper.LogInstance.Debug(string.Format("ADB Cmd[start -n com.evritra.smarttool/.MainActivity] Rtn Msg: {0}", cmdResult));
            // Unlike StartRecoveryMode, this check accepts a null reply through IsNullOrEmpty and
            // lowercases the reply before matching "fail".
            if (string.IsNullOrEmpty(cmdResult) || cmdResult.ToLower().Contains("fail"))
            {
                LogHelper.LogInstance.Debug(string.Format("Start APK cmd response:{0},reboot cmd send failed", cmdResult));
                this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.InstallAPKFailed });
                return ExecutionResult.Fail;
            }
            LogHelper.LogInstance.Debug(string.Format("Start APK cmd response:{0},start apk cmd send success", cmdResult));
            this.OutPut("StepPercent", Percent);
            return ExecutionResult.Success;
        }
        /// <summary>
        /// Does nothing after disposal; otherwise sets the cancel flag and reports
        /// InstallAPKFailed, though Run itself never checks IsCancel.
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
