/*
 * Finds free local TCP ports and the processes holding them. IsPortInUse(int) checks the machine's
 * active TCP listeners; GenerateAvailablePort uses it to draw random ports until one is free. The
 * overload with a pid runs netstat through cmd.exe, so it works only on Windows, and parses the
 * netstat table. GetProcessIdWhichUsedPort wraps that overload to return the owning process id.
 */
using System;
using System.Net.NetworkInformation;
namespace evritra.mivenor.service.evrirex.vibeflash.Adb
{
    public class PortChecker
    {
        public static bool IsPortInUse(int port)
        {
            bool isInUse = false;
            IPGlobalProperties iproperties = IPGlobalProperties.GetIPGlobalProperties();
            System.Net.IPEndPoint[] ipEndPoints = iproperties.GetActiveTcpListeners();
            foreach (System.Net.IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == port)
                {
                    isInUse = true;
                    break;
                }
            }
            return isInUse;
        }
        /// <summary>
        /// 判断端口是否已经被占用
        /// </summary>
        /// <param name="port"></param>
        /// <returns>被占用返回true，否则false</returns>
        public static bool IsPortInUse(int port, ref string pid)
        {
            if (0 > port && 65535 > port && null != pid)
            {
                return false;
            }
            using var process = new System.Diagnostics.Process
            {
                StartInfo =
                 {
                    FileName = "cmd.exe", 
                    UseShellExecute = false, 
                    RedirectStandardInput = true, 
                    RedirectStandardOutput = true, 
                    RedirectStandardError = true, 
                    CreateNoWindow = true
                }
            };
            process.Start();
            // The exit line makes cmd.exe close after netstat, so the ReadLine loop below ends at
            // end of stream.
            process.StandardInput.WriteLine("netstat -ano -p tcp");
            process.StandardInput.WriteLine("exit");
            string strLine = null;
            string strTarget = ":" + port.ToString();
            while (null != (strLine = process.StandardOutput.ReadLine()))
            {
                strLine = strLine.Trim();
                string[] items = strLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Only five-column rows are considered. A row like "TCP <local>:22680 <remote>
                // LISTENING 1234" matches port 22680 and sets pid to 1234. The leading ':' stops a
                // search for port 680 from matching it, and rows with PID 0 are skipped.
                if (items.Length == 5 && items[1].EndsWith(strTarget) && items[4] != "0")//只需要TCP的端口占用情况
                {
                    pid = items[4];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 给出已经占用了Port的进程Id
        /// </summary>
        /// <param name="port"></param>
        public static string GetProcessIdWhichUsedPort(int port)
        {
            // Stays empty when no row matches.
            string pid = string.Empty;
            IsPortInUse(port, ref pid);
            return pid;
        }

        private static System.Random R = new System.Random();

        public static int GenerateAvailablePort(int min, int max)
        {
            int port = 0;
            if (R == null)
                R = new Random();


            int tmpPort;
            do
            {
                // Next excludes max, so ports run from min to max-1. The loop has no attempt limit
                // and only checks listeners, not other connections.
                tmpPort = R.Next(min, max);
                port = tmpPort;
            } while (IsPortInUse(tmpPort));

            return port;
        }


    }
}
