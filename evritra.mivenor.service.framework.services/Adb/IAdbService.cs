/*
 * Declares running a command for its text output and starting or killing a server.
 */
namespace evritra.mivenor.service.framework.services.Adb
{
    public interface IAdbService
    {
        string Execute(string cmd);

        void StartServer();

        void KillServer();
    }
}
