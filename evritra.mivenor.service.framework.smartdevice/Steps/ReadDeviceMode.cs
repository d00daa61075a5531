/*
 * Reads the recipe device's connection source as text, hands it to SetPreCondition, then logs the
 * step as passed.
 */
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.services.Device;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class ReadDeviceMode : BaseStep
    {
        private string TAG => GetType().FullName;

        public override void Run()
        {
            Device device = Recipe.Info.Args.Device;
            string connectSource = device.ConnectSource.ToString();

            // The step is logged as passed without a check of any outcome.
            SetPreCondition(connectSource);
            Log.AddResult(Name, Result.Passed);
        }
    }
}
