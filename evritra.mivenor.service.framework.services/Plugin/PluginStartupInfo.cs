namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// What the host tells a plug-in at its start.
    /// </summary>
    public class PluginStartupInfo
    {
        /// <summary>
        /// The adb program the plug-in runs.
        /// </summary>
        public string AdbPath { get; set; }
    }
}
