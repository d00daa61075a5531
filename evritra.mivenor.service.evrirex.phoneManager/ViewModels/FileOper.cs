/*
 * Names the file operation in progress: none, backup or restore.
 */
namespace evritra.mivenor.service.evrirex.phoneManager.ViewModels
{
    public enum FileOper
    {
        NONE,
        BACKUP,
        RESTOR
    }
}
