namespace evritra.mivenor.service.framework.services
{
    public class PluginInfo
    {
        /// <summary>
        /// The folder of the plug-in's assemblies.
        /// </summary>
        public string PluginDir { get; set; }

        public string PluginID { get; set; }
    }
}
