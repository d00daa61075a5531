using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using evritra.mivenor.service.common.webservices;
using evritra.mivenor.service.framework.services;
using evritra.themes.generic.Component;

namespace evritra.mivenor.service.evrirex.hostproxy
{
    /// <summary>
    /// The host as the plug-ins' screens reach it: its dispatcher, services, settings and main
    /// window.
    /// </summary>
    public class HostProxy
    {
        private static HostProxy _singleInstance;

        /// <summary>
        /// Created on first read; its properties stay null until Initialize runs.
        /// </summary>
        public static HostProxy SingleInstance
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new HostProxy();
                }
                return _singleInstance;
            }
        }

        /// <summary>
        /// Must run before any property is read. Calling it again replaces every property,
        /// including a new ConfigService and UserInfo.
        /// </summary>
        public void Initialize(IHost host, Dispatcher dispatcher)
        {
            Host = host;
            CurrentDispatcher = dispatcher;
            // Services are looked up by their type's name as the key.
            DeviceManager = host.GetService<DeviceManager>(nameof(DeviceManager));
            HostOperationService = host.GetService<IHostOperationService>(nameof(IHostOperationService));
            // FromHwnd gives null when the handle has no WPF source in this process; the wrapper
            // then gets a null window, as it also does when the root visual is not a Window.
            HwndSource source = HwndSource.FromHwnd(host.HostMainWindowHandle);
            HostMaskLayerWrapper = new HostMaskLayerWrapper(source == null ? null : source.RootVisual as Window);
            ConfigService = new ConfigService();
            UserInfo = new UserInfo();
        }

        public IHost Host { get; private set; }

        public Dispatcher CurrentDispatcher { get; private set; }

        public DeviceManager DeviceManager { get; private set; }

        public IHostOperationService HostOperationService { get; private set; }

        public HostMaskLayerWrapper HostMaskLayerWrapper { get; private set; }

        public ConfigService ConfigService { get; private set; }

        public UserInfo UserInfo { get; private set; }
    }

    /// <summary>
    /// The program's settings file.
    /// </summary>
    public class ConfigService
    {
        public string GetConfig(string section, string key)
        {
            return Configurations.GetConfig(section, key);
        }
    }

    /// <summary>
    /// The signed-in user. The program has no sign-in, so the name stays empty.
    /// </summary>
    public class UserInfo
    {
        public string UserName
        {
            get { return string.Empty; }
        }
    }
}
