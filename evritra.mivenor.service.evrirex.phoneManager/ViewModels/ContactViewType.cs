/*
 * Selects whether a contact view shows contacts or the call log.
 */
namespace evritra.mivenor.service.evrirex.phoneManager.ViewModels
{
    public enum ContactViewType
    {
        Contact,
        CallLog,
    }
}
