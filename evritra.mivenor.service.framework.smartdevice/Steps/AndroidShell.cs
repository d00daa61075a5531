/*
 * Runs one device command for a recipe step, optionally shows a one-button prompt, then hands the
 * command output to SetPreCondition and logs the step as passed.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.smartdevice.Smart;
using Device = evritra.mivenor.service.framework.services.Device.Device;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class AndroidShell : BaseStep
    {
        private string TAG => GetType().FullName;

        public override void Run()
        {
            Device device = Recipe.Info.Args.Device;
            string command = Info.Args.Command;
            string result = string.Empty;
            // Only the exact text "reboot bootloader" goes through DeviceOperator.Command with -1;
            // any other command, even one differing in case or spacing, goes through Shell.
            if (command == "reboot bootloader")
            {
                result = DeviceOperator.Command(command, -1, device.ID);
            }
            else
            {
                result = DeviceOperator.Shell(device.ID, command);
            }

            if (Info.Args.PromptText != null)
            {
                string str = Info.Args.PromptText.ToString();
                string title = Info.Name;
                MessageBoxHelper.Instance.MessageBox(title, str, ButtonStyle.One, new string[] { "OK" });
            }

            SetPreCondition(result);
            // The step is logged as passed whatever the output holds.
            Log.AddResult(Name, Result.Passed);
        }
    }
}
