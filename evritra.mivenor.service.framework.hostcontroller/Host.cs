/*
 * Keeps the services App registers in a name-keyed dictionary. It also hooks the main window's
 * message loop and turns each move or resize message into a WindowMessageGenerated event. Plug-ins
 * may add their own hooks to the same source. HostExport lets MEF composition supply the static
 * App.Host wherever an IHost is imported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Interop;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.socket;

namespace evritra.mivenor.service.framework.hostcontroller
{
    /// <summary>
    /// The IHost the plug-ins get: the host's services by name and its main window.
    /// </summary>
    public class Host : IHost
    {
        private const int WM_MOVE = 0x0003;
        private const int WM_SIZE = 0x0005;

        /// <summary>
        /// Keyed by the names App passes, such as nameof(DeviceManager); adding a name twice
        /// replaces the earlier service.
        /// </summary>
        private readonly Dictionary<string, object> services = new Dictionary<string, object>();
        private readonly HwndSource source;

        public Host(Window mainWindow)
        {
            // EnsureHandle gives a handle before the window is shown, so the hook is in place from
            // the first messages.
            HostMainWindowHandle = new WindowInteropHelper(mainWindow).EnsureHandle();
            source = HwndSource.FromHwnd(HostMainWindowHandle);
            source.AddHook(RelayWindowMessage);
        }

        public IntPtr HostMainWindowHandle { get; private set; }

        public event EventHandler<WindowMessageGeneratedEventArgs> WindowMessageGenerated;

        public void AddService(string name, object service)
        {
            services[name] = service;
        }

        public T GetService<T>(string name)
        {
            object service;
            // An unknown name gives default(T), null for a class; a stored service of another type
            // makes the cast throw InvalidCastException.
            return services.TryGetValue(name, out service) ? (T)service : default(T);
        }

        public void AddHook(HwndSourceHook hook)
        {
            source.AddHook(hook);
        }

        private IntPtr RelayWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOVE || msg == WM_SIZE)
            {
                WindowMessageGenerated?.Invoke(this, new WindowMessageGeneratedEventArgs { HWnd = hwnd });
            }
            // Returns zero without setting handled, so the window still processes the message as
            // usual.
            return IntPtr.Zero;
        }
    }

    /// <summary>
    /// Hands the running host to the plug-ins that PluginContainer builds, so that a plug-in's
    /// importing constructor gets it.
    /// </summary>
    public class HostExport
    {
        [Export(typeof(IHost))]
        public IHost Host
        {
            // Null if composition asks for it before App.OnStartup has set Host.
            get { return App.Host; }
        }
    }
}
