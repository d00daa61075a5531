/*
 * A test step that shows a prompt and runs FindAdbDevice as the dialog's check through
 * MessageBoxHelper. It records Passed only when the helper returns 1; otherwise it records Failed
 * and logs a hint.
 */
using System.Threading;
using System.Threading.Tasks;

using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.services;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class WaitConnectByAdb : BaseStep
    {
        public override void Run()
        {
            // prompt using user confirm result
            string prompt = Info.Args.PromptText.ToString();
            // The image is optional; without one, an empty string is passed to the dialog.
            string image = string.Empty; 
            if (Info.Args.Image != null)
                image = Info.Args.Image.ToString();

            var retVal = MessageBoxHelper.Instance.MessageBox(Info.Name, prompt, image, FindAdbDevice);
            if (retVal != 1)
            {
                Log.AddResult(Name, Result.Failed);
                const string info = "please check: turn on USB debugging and authorize PC to connect with device";
                LogHelper.LogInstance.Debug(info);
                BusinessLog.Instance.Write(LogLevel.ERROR, Log.UseCase.ToString(), info);
            }
            else
                Log.AddResult(Name, Result.Passed);
        }

        protected bool FindAdbDevice(object e)
        {
            var timeout = true;
            // The argument must be a CancellationToken; any other object makes this cast throw.
            var token = (CancellationToken)e;
            var task = Task.Factory.StartNew(() =>
            {
                // Polls once a second. The captured timeout flag is cleared after Wait gives up,
                // which ends this loop at its next check, so the task stops polling.
                while (!token.IsCancellationRequested & timeout)
                {
                    var lstDevices = Smart.DeviceOperator.FindDevices();
                    if (lstDevices != null && lstDevices.Count > 0)
                    {
                        return true;
                    }
                    Thread.Sleep(1000);
                }
                return false;
            }, TaskCreationOptions.AttachedToParent);
            // With no positive timeout the method waits until a device is found or the token is
            // cancelled. A device counts only when the polling found one.
            if (TimeoutMilliseconds > 0)
                timeout = task.Wait(TimeoutMilliseconds) && task.Result;
            else
                timeout = task.Result;
            return timeout;
        }
    }
}
