/*
 * Wraps a FlashContext for the vibeflash module as a singleton, passing through its dispatcher,
 * host, managers, frame callback, language and host services. Initialize replaces the singleton
 * with one built on the given context. Otherwise SingleInstance builds one from
 * FlashContext.SingleInstance on first use. The wrapped context is a static field, so each new
 * instance redirects all earlier ones. The constructor also adds PopupManager.WndProc as a hook on
 * the host when the host differs from the previous one.
 */
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.themes.generic.AttachedProperty;
using System;
using System.Windows.Threading;

namespace evritra.mivenor.service.evrirex.vibeflash.common
{
    public class VibeFlashContext
    {
        /// <summary>
        /// Static, so every instance reads whichever context was set last.
        /// </summary>
        private static FlashContext _flashContext;

        private static VibeFlashContext _singleInstance;

        /// <summary>
        /// A null context throws in the constructor after _flashContext has already been set to
        /// null, and the existing instance keeps no context.
        /// </summary>
        public static void Initialize(FlashContext context)
        {
            _singleInstance = new VibeFlashContext(context);
        }

        private VibeFlashContext(FlashContext context)
        {
            // The previous host is captured before the field is overwritten, so the comparison
            // below is with the host the last hook went to. A first context whose host is null
            // adds no hook.
            IHost hooked = _flashContext?.Host;
            _flashContext = context;
            // The popup window procedure is hooked into a host once, however often an instance is
            // created for it.
            if (hooked != _flashContext.Host)
                _flashContext.Host.AddHook(new System.Windows.Interop.HwndSourceHook(PopupManager.WndProc));
        }

        public Dispatcher CurrentDispatcher
        {
            get
            {
                if (_flashContext != null)
                {
                    return _flashContext.CurrentDispatcher;
                }
                return null;
            }
        }
        public IHost Host
        {
            get
            {
                if (_flashContext != null)
                {
                    return _flashContext.Host;
                }
                return null;
            }
        }

        public IntPtr HostMainWindowHandle
        {
            get
            {
                return _flashContext.HostMainWindowHandle;
            }
        }

        public DeviceManager DeviceManager
        {
            get
            {
                if (_flashContext != null)
                {
                    return _flashContext.DeviceManager;
                }
                return null;
            }
        }

        public DownloadManager DownloadManager
        {
            get
            {
                if (_flashContext != null)
                {
                    return _flashContext.DownloadManager;
                }
                return null;
            }
        }
        public Action<string, object> FrameCallback
        {
            get
            {
                if (_flashContext != null)
                {
                    return _flashContext.FrameCallback;
                }
                return null;
            }
        }

        /// <summary>
        /// Built lazily without a lock. A second construction with the same host adds no further
        /// hook.
        /// </summary>
        public static VibeFlashContext SingleInstance
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new VibeFlashContext(FlashContext.SingleInstance);
                }
                return _singleInstance;
            }
        }
        public ILanguage LanguageService
        {
            get
            {
                return _flashContext.LanguageService;
            }
        }

        public IHostOperationService HostOperationService
        {
            get
            {
                return _flashContext.HostOperationService;
            }
        }

        public IHostNavigation HostNavigationService
        {
            get
            {
                return _flashContext.HostNavigationService;
            }
        }
    }

    /// <summary>
    /// DynamicDllHelper.Invoke uses this to choose between loading an argument's value and its
    /// address. The values start at 1, so an unset entry (0) is rejected there.
    /// </summary>
    public enum ArgPossType
    {
        ByValue = 1,
        ByRef = 2
    }
}
