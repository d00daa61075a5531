using System;
using System.Windows.Threading;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.services;

namespace evritra.mivenor.service.evrirex.flash.common
{
    /// <summary>
    /// What the Flash plug-in and the plug-ins it shows share: the host, its services and the
    /// state of their work.
    /// </summary>
    public class FlashContext
    {
        private static FlashContext _singleInstance;

        public static FlashContext SingleInstance
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new FlashContext();
                }
                return _singleInstance;
            }
        }

        /// <summary>
        /// Takes the host's services: the device manager, the download manager, the language,
        /// the host operations and the navigation.
        /// </summary>
        public void Initialize(IHost host)
        {
            Host = host;
            DeviceManager = host.GetService<DeviceManager>(nameof(DeviceManager));
            DownloadManager = host.GetService<DownloadManager>(nameof(DownloadManager));
            LanguageService = host.GetService<ILanguage>(nameof(ILanguage));
            HostOperationService = host.GetService<IHostOperationService>(nameof(IHostOperationService));
            HostNavigationService = host.GetService<IHostNavigation>(nameof(IHostNavigation));
        }

        public IHost Host { get; private set; }

        public IntPtr HostMainWindowHandle
        {
            get { return Host.HostMainWindowHandle; }
        }

        public Dispatcher CurrentDispatcher { get; set; }

        public DeviceManager DeviceManager { get; private set; }

        public DownloadManager DownloadManager { get; private set; }

        public ILanguage LanguageService { get; private set; }

        public IHostOperationService HostOperationService { get; private set; }

        public IHostNavigation HostNavigationService { get; private set; }

        public LogHelper Logger
        {
            get { return LogHelper.LogInstance; }
        }

        /// <summary>
        /// Switches the Flash plug-in's screen: the name of the screen and what it gets.
        /// </summary>
        public Action<string, object> FrameCallback { get; set; }

        public bool IsExecuteOtaWork { get; set; }

        public bool IsExecuteRescueWork { get; set; }
    }
}
