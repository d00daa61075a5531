/*
 * Runs a shell command on the recipe's device and logs the step as passed or failed by checking
 * the trimmed output against the step's reference value.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.smartdevice.Smart;
using Device = evritra.mivenor.service.framework.services.Device.Device;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class AndroidShellVerify : BaseStep
    {
        private string TAG => GetType().FullName;
        public override void Run()
        {
            Device device = Recipe.Info.Args.Device;
            string command = Info.Args.Command;
            string reference = Info.Args.Ref;
            string result = DeviceOperator.Shell(device.ID, command).Trim();
            bool isPass = false;
            // An empty reference passes any non-empty output; otherwise the match is exact and
            // case-sensitive, so output "  1\n" trims to "1" and passes against "1" but not "01".
            if (reference == string.Empty)
            {
                isPass = !string.IsNullOrEmpty(result);
            }
            else
            {
                isPass = result == reference;
            }
            Result stepResult = isPass ? Result.Passed : Result.Failed;
            string stepInfo = "Value matched the reference " + reference;
            Log.AddResult(Name, stepResult, stepInfo);
        }
    }
}
