using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.devicelistener.AdbAdptor;

namespace evritra.mivenor.service
{
    /// <summary>
    /// Runs the adb program at RunPath. Its output is what adb writes to standard output followed
    /// by what it writes to standard error, as adb prints errors such as "error: device not found"
    /// there.
    /// </summary>
    public static class AdbCmdRunner
    {
        public static string RunPath = "adb";

        public static AdbCommand FormAdbCommand(params string[] args)
        {
            return new AdbCommand(string.Join(" ", args));
        }

        /// <summary>
        /// Every caller passes false for the first argument; the command runs as "adb shell args".
        /// </summary>
        public static AdbCommand FormAdbShellCommand(bool unused, params string[] args)
        {
            return new AdbCommand("shell " + string.Join(" ", args));
        }

        public static AdbCommand AdbShellCommand(string command)
        {
            return new AdbCommand("shell " + command);
        }

        /// <summary>
        /// Returns the output, trimmed when asked; an adb that cannot be started gives "", and a
        /// command past its timeout is killed and "timeout" is added to what it printed.
        /// </summary>
        public static string ExecuteAdbCommand(AdbCommand command, bool trim)
        {
            int exitCode;
            string output = Run(command, out exitCode);
            return trim ? output.Trim() : output;
        }

        public static void ExecuteAdbCommandNoReturn(AdbCommand command)
        {
            int exitCode;
            Run(command, out exitCode);
        }

        /// <summary>
        /// -1 when adb could not be started or ran past its timeout.
        /// </summary>
        public static int ExecuteAdbCommandReturnExitCode(AdbCommand command)
        {
            int exitCode;
            Run(command, out exitCode);
            return exitCode;
        }

        public static void StartServer()
        {
            ExecuteAdbCommandNoReturn(new AdbCommand("start-server"));
        }

        public static void KillServer()
        {
            ExecuteAdbCommandNoReturn(new AdbCommand("kill-server"));
        }

        private static string Run(AdbCommand command, out int exitCode)
        {
            try
            {
                return ProcessHelper.Run(RunPath, command.Command, command.Timeout, out exitCode);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                exitCode = -1;
                return string.Empty;
            }
        }
    }
}
