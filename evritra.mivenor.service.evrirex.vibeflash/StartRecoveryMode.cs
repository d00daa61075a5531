/*
 * Sends a START_UPDATE broadcast to the smart-tool app's receiver through adb, carrying the string
 * from RSAGenerator.EncryptString as indata, with a timeout of -1. Run turns cancellation off and
 * pauses the workflow before sending, and nothing in this step resumes it. A reply containing
 * "error" or "fail" emits RebootFailed and fails the step; otherwise the step reports its percent
 * and a FlashSuccess message.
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
    public class StartRecoveryMode : StepBase
    {
        public override ExecutionResult Run()
        {
            this.CanCancel = false;

            this.WorkFlow.PauseNextStep();

            string EncryptedString = RSAGenerator.EncryptString();

            string cmdResult = AdbCmdRunner.ExecuteAdbCommand(
                AdbCmdRunner.FormAdbShellCommand(false,
                "am", // am
                "broadcast -n com.evritra.smarttool/.EvritraSmartToolBroadcastReceiver",
                "-a com.evritra.smarttool.action.START_UPDATE",
                "--es indata " + EncryptedString) 
                .WithTimeout(-1)
                , true);
            LogHelper.LogInstance.Debug(string.Format("Reboot cmd response:{0}", cmdResult));

            // Matching is case-sensitive here, unlike StartRecoveryAPK, which lowercases the reply
            // first.
            if (cmdResult.Contains("error") || (cmdResult.Contains("fail")))
            {
                LogHelper.LogInstance.Debug(string.Format("Reboot cmd response:{0},reboot cmd send failed", cmdResult));
                this.OutPut("FlashFailed", new FlashFailMessage { FailedType = FailedType.RebootFailed });
                return ExecutionResult.Fail;
            }
            LogHelper.LogInstance.Debug(string.Format("Reboot cmd response:{0},reboot cmd send success", cmdResult));
            this.OutPut("StepPercent", Percent);
            this.OutPut("FlashSuccess", new FlashFailMessage { FailedType = FailedType.RebootFailed });
            return ExecutionResult.Success;
        }
        /// <summary>
        /// Leaves the cancel flag unset and sends no message, in line with CanCancel being set to
        /// false in Run.
        /// </summary>
        public override void Cancel()
        {
            if (this.IsDisposed)
            {
                return;
            }
        }
    }
}
