/*
 * Runs a recipe step that waits for the recipe's device to answer an ADB shell command. It retries
 * every five seconds until the device responds or the timeout passes, and records a pass only once
 * a command succeeds.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using System;
using static evritra.mivenor.service.framework.smartdevice.Smart.DeviceOperator;
using Device = evritra.mivenor.service.framework.services.Device.Device;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class ADBConnect : BaseStep
    {
        string TAG => GetType().FullName;
        public override void Run()
        {
            // The device comes from the recipe-wide arguments, which UseCaseRunner fills in before
            // the recipe runs.
            Device device = Recipe.Info.Args.Device;
            int connectionTime = 180;
            if (Info.Args.Timeout != null)
            {
                // The Timeout argument is divided by 1000, so 30000 waits 30 seconds; without it
                // the wait is 180 seconds.
                connectionTime = Info.Args.Timeout / 1000;
            }

            DateTime start = DateTime.Now;
            bool isConnected = false;
            while (!isConnected)
            {
                try
                {
                    Shell(device.ID, "pwd");
                }
                catch (Exception)
                {
                    if (DateTime.Now.Subtract(start).TotalSeconds < connectionTime)
                    {
                        CustomThread.Instance.Wait(TimeSpan.FromSeconds(5));
                        continue;
                    }

                    LogHelper.LogInstance.Error("[{0}] 180 seconds without adb device connected".FormatString(Log.UseCase));
                    BusinessLog.Instance.Write(LogLevel.NORMAL, Log.UseCase.ToString(), "180 seconds without adb device connected");

                    // Once the time is spent, the last shell error propagates and no result is
                    // added for this step.
                    throw;
                }
                isConnected = true;
            }

            Log.AddResult(Name, Result.Passed);
        }
    }
}
