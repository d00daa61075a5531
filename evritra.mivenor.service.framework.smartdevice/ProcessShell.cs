using evritra.mivenor.service.common.utilities;

namespace evritra.mivenor.service.framework.smartdevice
{
    /// <summary>
    /// Runs a flash tool such as fastboot against one phone.
    /// </summary>
    public class ProcessShell
    {
        private static readonly ProcessShell instance = new ProcessShell();

        public static ProcessShell Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Runs "exe -s id arguments" ("exe arguments" without an id) and returns what it wrote to
        /// standard output and then to standard error, as fastboot answers on the latter. A tool
        /// still running after timeout milliseconds is killed and "timeout" is added; a tool that
        /// cannot be started gives an error text.
        /// </summary>
        public string Shell(string id, string arguments, int timeout, string exe)
        {
            string line = string.IsNullOrEmpty(id) ? arguments : string.Format("-s {0} {1}", id, arguments);
            try
            {
                int exitCode;
                return ProcessHelper.Run(exe, line, timeout, out exitCode);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                return "error: " + ex.Message;
            }
        }
    }
}
