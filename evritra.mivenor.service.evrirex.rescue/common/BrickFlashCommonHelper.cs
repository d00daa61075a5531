/*
 * Static helpers for the rescue code: a shared logger accessor, a way to force-stop processes by
 * name, and a way to open Windows Explorer at a file or its folder. Failures while killing or
 * launching are swallowed, so callers get no signal of success.
 */
using evritra.mivenor.service.common.log;
using System;
using System.Diagnostics;
using System.IO;


namespace evritra.mivenor.service.evrirex.rescue.common
{
    public class BrickFlashCommonHelper
    {

        public static LogHelper LoggerInstance
        {
            get
            {
                return LogHelper.LogInstance;
            }
        }

        /// <summary>
        /// Kills every process with a matching name. A Kill that throws, for example because the
        /// process has already exited, is ignored so the loop goes on to the rest.
        /// </summary>
        public static void KillProcess(string processName)
        {
            Process[] processArray = Process.GetProcessesByName(processName);
            if (processArray != null)
            {
                foreach (var process in processArray)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch
                    {
                    }
                }
            }
        }


        #region folder 操作
        /// <summary>
        /// If the path names an existing file, Explorer opens with that file selected. Otherwise it
        /// opens the parent directory, so a missing C:\a\b.txt opens C:\a. The path is wrapped in
        /// quotes so that spaces survive.
        /// </summary>
        public static void OpenFileExplorer(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    Process.Start("Explorer", "/e,/select,\"" + filePath + "\"");
                }
                else
                {
                    Process.Start("Explorer", "/e,\"" + Path.GetDirectoryName(filePath) + "\"");
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
