/*
 * Exposes the shared FlashContext through a singleton used by the rescue code. Initialize replaces
 * the instance with one built on the given context. If Initialize was never called, SingleInstance
 * lazily builds one from FlashContext.SingleInstance. The context is held in a static field, so
 * constructing any instance rebinds the properties of every instance to the newest context.
 */
using System;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.evrirex.flash.common;
using System.Windows.Threading;

namespace evritra.mivenor.service.evrirex.rescue.common
{
    public class RescueFlashContext
    {
        /// <summary>
        /// Static and therefore shared by all instances; whichever constructor ran last decides
        /// what every instance returns.
        /// </summary>
        private static FlashContext _context;
        private static RescueFlashContext _singleInstance;

        public static void Initialize(FlashContext context)
        {
            _singleInstance = new RescueFlashContext(context);
        }

        public IHost Host
        {
            get
            {
                return _context.Host;
            }
        }

        private RescueFlashContext(FlashContext context)
        {
            _context = context;
        }

        public static RescueFlashContext SingleInstance
        {
            get
            {
                // Reached only when Initialize has not already set the instance.
                if (_singleInstance == null)
                {
                    _singleInstance = new RescueFlashContext(FlashContext.SingleInstance);
                }
                return _singleInstance;
            }
        }

        /// <summary>
        /// This getter and the DeviceManager, DownloadManager and CurrentDispatcher getters return
        /// null when no context is set. Host, HostMainWindowHandle, Logger and LanguageService
        /// dereference the context directly and throw instead.
        /// </summary>
        public Action<string, object> FrameCallback
        {
            get
            {
                return _context?.FrameCallback;
            }
        }

        // 摘要:
        //     设备管理
        public DeviceManager DeviceManager
        {
            get
            {
                return _context?.DeviceManager;
            }
        }

        public DownloadManager DownloadManager
        {
            get
            {
                return _context?.DownloadManager;
            }
        }

        public IntPtr HostMainWindowHandle
        {
            get
            {
                return _context.Host.HostMainWindowHandle;
            }
        }

        public Dispatcher CurrentDispatcher
        {
            get
            {
                return _context?.CurrentDispatcher;
            }
        }

        public LogHelper Logger
        {
            get
            {
                return _context.Logger;
            }
        }

        public ILanguage LanguageService
        {
            get
            {
                return _context.LanguageService;
            }
        }
    }
}
