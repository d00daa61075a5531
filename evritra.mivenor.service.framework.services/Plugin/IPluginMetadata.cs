namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// The metadata a plug-in is exported with: the id the host loads it by.
    /// </summary>
    public interface IPluginMetadata
    {
        string PluginId { get; }
    }
}
