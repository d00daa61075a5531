/*
 * Runs one shell command for a recipe step through ProcessShell and judges the outcome from its
 * reply. The command is the step's Command plus optional Data, where a "$"-prefixed value is
 * looked up in Cache. The command and the lowercased reply are both logged. The step fails when
 * the reply is missing or contains "error" or "fail". The reply's first line goes to
 * SetPreCondition before the result is recorded.
 */
using System;
using System.Linq;

using evritra.mivenor.service.common.log;

using evritra.mivenor.service.framework.services.Device;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class FastbootShell : BaseStep
    {
        public override void Run()
        {
            Device device = Recipe.Info.Args.Device;
            string deviceID = device != null ? device.ID : string.Empty;

            string parameters = Info.Args.Command;

            string result = string.Empty;

            Result stepResult = Result.Passed;

            if (Info.Args.Data != null)
            {
                result = Info.Args.Data;
                // A Data value such as "$serial" becomes Cache["serial"]; any other value is
                // appended as given.
                if (result.StartsWith("$"))
                {
                    string key = result.Substring(1);

                    result = Cache[key];
                }
            }

            // An empty Data or cached value leaves the command without a trailing space.
            if (result != string.Empty)
            {
                parameters += " " + result;
            }


            string msg = string.Format("[{0}] command: {1}", Log.UseCase, parameters);

            LogHelper.LogInstance.Info(msg);

            BusinessLog.Instance.Write(LogLevel.INFO, Log.UseCase.ToString(), msg);

            // Used when the step arguments give no timeout.
            int timeout = 30000;

            if (Info.Args.Timeout != null) timeout = Info.Args.Timeout;
 
            string loadToolPath = this.LoadToolPath();

            // Lowercasing makes the later "error"/"fail" checks case-insensitive; a null reply
            // stays null.
            string response = ProcessShell.Instance.Shell(Device.Instance.ID, parameters, timeout, loadToolPath)?.ToLower();

            msg = string.Format("[{0}] Response: {1}", Log.UseCase,  response);

            LogHelper.LogInstance.Info(msg);

            BusinessLog.Instance.Write(LogLevel.INFO, Log.UseCase.ToString(), msg);


            // Substring match: any word containing "fail" or "error" fails the step, as does no
            // reply at all.
            if (response == null || response.Contains("error") || response.Contains("fail"))
            {
                stepResult = Result.Failed;
            }

            // Split always yields at least one element, so with no reply lines[0] is an empty
            // string.
            string[] lines = (response ?? string.Empty).Split(new string[] { "\r\n" }, StringSplitOptions.None);
            if (lines != null && lines.Length > 0)
            {
                SetPreCondition(lines[0]);
            }


            Log.AddResult(this.Name, stepResult);
        }
    }
}
