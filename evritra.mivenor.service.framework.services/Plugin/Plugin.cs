namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// A plug-in the host has loaded, with the information it was loaded by.
    /// </summary>
    public class Plugin
    {
        public Plugin(PluginInfo info, IPlugin instance)
        {
            Info = info;
            Instance = instance;
        }

        public PluginInfo Info { get; private set; }

        public IPlugin Instance { get; private set; }
    }
}
