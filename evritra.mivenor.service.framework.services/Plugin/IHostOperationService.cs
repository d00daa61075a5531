namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// What a plug-in may ask of the host's window.
    /// </summary>
    public interface IHostOperationService
    {
        /// <summary>
        /// Shows the host's list of downloads.
        /// </summary>
        void ShowDownloadPanel();
    }
}
