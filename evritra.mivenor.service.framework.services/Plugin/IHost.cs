using System;
using System.Windows.Interop;
using evritra.mivenor.service.framework.socket;

namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// The program that loads the plug-ins: its services by name and its main window.
    /// </summary>
    public interface IHost
    {
        /// <summary>
        /// The service of that name: PluginStartupInfo, DeviceManager, DownloadManager, ILanguage
        /// or IHostOperationService.
        /// </summary>
        T GetService<T>(string name);

        IntPtr HostMainWindowHandle { get; }

        /// <summary>
        /// Raised when the main window moves or changes its size.
        /// </summary>
        event EventHandler<WindowMessageGeneratedEventArgs> WindowMessageGenerated;

        /// <summary>
        /// Adds a hook that sees every message of the main window.
        /// </summary>
        void AddHook(HwndSourceHook hook);
    }
}
