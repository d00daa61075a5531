namespace evritra.mivenor.service.common.webservices.Entity
{
    /// <summary>
    /// The report of one update, sent after it.
    /// </summary>
    public class UpgradeFlashInfoRequest
    {
    }
}
