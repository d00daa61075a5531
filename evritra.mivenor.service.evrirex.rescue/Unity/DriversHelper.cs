/*
 * Checks and installs the USB drivers of each DriverType by running pnputil.exe over the .inf
 * files in that type's folder under the program's base directory. CheckDriverInstall looks for
 * each file name in pnputil's list of installed drivers. InstallInfDriver adds the files one at a
 * time and collects any output that mentions failure. Run hides the window and reads the whole
 * output, and it turns a process that fails to start into text beginning with "failed".
 */
using System;
using System.Diagnostics;
using System.IO;
using evritra.mivenor.service.common.log;

namespace evritra.mivenor.service.evrirex.rescue.Unity
{
    public enum DriverType
    {
        RND,
        FASTBOOT,
        MTK
    }

    /// <summary>
    /// The Windows USB drivers a rescue needs: the .inf files of each kind ship in
    /// Drivers\&lt;kind&gt; beside the program and are installed with pnputil.
    /// </summary>
    public static class DriversHelper
    {
        public static bool CheckDriverInstall(DriverType driverType)
        {
            string[] infs = Infs(driverType);
            // With no .inf files there is nothing to look for, so this driver type counts as not
            // installed.
            if (infs.Length == 0)
            {
                return false;
            }
            string installed = Run("/enum-drivers");
            foreach (string inf in infs)
            {
                // A plain substring test on the file name that ignores case: a.inf counts as
                // installed whenever the listing contains a.inf anywhere.
                if (installed.IndexOf(Path.GetFileName(inf), StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Installs the drivers of the kind; tips tells what went wrong, or is empty.
        /// </summary>
        public static bool InstallInfDriver(DriverType driverType, out string tips)
        {
            string[] infs = Infs(driverType);
            if (infs.Length == 0)
            {
                tips = "No " + driverType + " driver in " + DriverFolder(driverType);
                return false;
            }
            tips = string.Empty;
            foreach (string inf in infs)
            {
                string result = Run("/add-driver \"" + inf + "\" /install");
                // Output containing "fail" in any case counts as a failure. The text Run returns
                // after an exception matches too, since it begins with "failed".
                if (result.IndexOf("fail", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    tips += result;
                }
            }
            // True only when no file's output mentioned a failure.
            return tips.Length == 0;
        }

        private static string DriverFolder(DriverType driverType)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Drivers", driverType.ToString());
        }

        private static string[] Infs(DriverType driverType)
        {
            string folder = DriverFolder(driverType);
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.inf") : new string[0];
        }

        private static string Run(string arguments)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("pnputil.exe", arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };
                using (Process process = Process.Start(info))
                {
                    // The output is read to its end before WaitForExit, so a full output pipe
                    // cannot stall pnputil while this waits.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("pnputil " + arguments + " failed", ex);
                return "failed: " + ex.Message;
            }
        }
    }
}
