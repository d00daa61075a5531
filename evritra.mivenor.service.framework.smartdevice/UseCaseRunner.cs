/*
 * Starts a use case on a device. It turns away a missing or busy device with a message box, parses
 * the recipe JSON into a RecipeInfo and places the device in its arguments. It then loads a Recipe
 * and runs it on a worker thread. Each failure is written to both logs, shown to the user and
 * returned as false. True only means the recipe was started, or, when newThread is false, that its
 * thread has finished; the recipe's own outcome is not returned.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.services.Device;
using System;
using System.Linq;
using System.Threading;

namespace evritra.mivenor.service.framework.smartdevice
{
    public class UseCaseRunner
    {
        string TAG => GetType().FullName;

        public bool Run(UseCase useCase, Device device, string recipeContent, RecipeResources recipeResources, bool newThread = true)
        {
            var smartCase = useCase.ToString();
            LogHelper.LogInstance.Info("************Running [{0}] use case start***********".FormatString(useCase));
            BusinessLog.Instance.Write(LogLevel.NORMAL, smartCase, "************Running [{0}] use case start***********".FormatString(useCase));

            RecipeInfo recipeInfo = new RecipeInfo();

            if (device == null)
            {
                string smartContent = "Cannot start {0}";
                string logContent = "No device connected";
                LogHelper.LogInstance.Error(logContent);
                BusinessLog.Instance.Write(LogLevel.ERROR, smartCase, logContent, null);
                MessageBoxHelper.Instance.MessageBox(smartContent.FormatString(useCase), logContent, ButtonStyle.One, "OK");
                return false;
            }

            //check whether the device is in busy state or not, if it's busy, return.
            if (device != null && device.IsLockedForBusiness)
            {
                // Only the fastboot read use case continues on a locked device; every other use
                // case stops here and returns false.
                if (useCase == UseCase.EVRIREX_Read_Fastboot)
                {
                    //get devices will call fastboot to get device detail, so fastboot will be filtered if device is busy
                }
                else
                {
                    string smartContent = "Device in use";
                    string content = "Please wait for device to complete processing.";
                    LogHelper.LogInstance.Info("[{0}] {1}".FormatString(useCase, content));
                    BusinessLog.Instance.Write(LogLevel.NORMAL, smartCase, content);
                    MessageBoxHelper.Instance.MessageBox(smartContent.FormatString(useCase), content, ButtonStyle.One, "OK");
                    return false;
                }
            }

            LogHelper.LogInstance.Debug("[{0}] recipe content: {1}".FormatString(useCase, recipeContent));
            // A null result from parsing, rather than an exception, ends the run with a generic
            // failure message.
            var recipeObject = JsonHelper.DeserializeJson2Object(recipeContent);
            if (recipeObject == null)
            {
                BusinessLog.Instance.Write(LogLevel.ERROR, smartCase, "the recipe content is null");
                MessageBoxHelper.Instance.MessageBox("Run recipe failed!", string.Empty, ButtonStyle.One, "OK", string.Empty);
                return false;
            }

            recipeInfo.Load(recipeObject, recipeResources);
            // Steps read the device from these shared arguments, as ADBConnect does through
            // Recipe.Info.Args.Device.
            recipeInfo.Args.Device = device;

            Recipe recipe = new Recipe();
            try
            {
                recipe.Load(recipeInfo);
                // Tagging the log with the use case lets steps prefix their log lines and business
                // log entries with it.
                recipe.Log.UseCase = useCase;
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("[{0}] load recipe failed".FormatString(useCase), ex);
                BusinessLog.Instance.Write(LogLevel.ERROR, smartCase, "load recipe failed");

                MessageBoxHelper.Instance.MessageBox("Warning", "��Current client version doesn't support flashing this device, Please upgrade to the latest client.", ButtonStyle.One, "OK", string.Empty);
                return false;
            }

            var threadFunc = new ThreadStart(recipe.Run);
            var thread = CustomThread.Instance.RunThread(threadFunc);
            if (!newThread)
            {
                // Joining blocks the caller until recipe.Run finishes, which makes the call
                // synchronous.
                thread.Join();
            }
            return true;
        }
    }
}
