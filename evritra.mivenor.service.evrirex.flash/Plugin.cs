/*
 * Plugin entry point exported through MEF for the host. The constructor merges theme and language
 * resources into the application, reads the adb path, initializes the shared FlashContext and
 * starts an analytics tracker. CreateControl points the shared singletons at the calling thread's
 * dispatcher, routes host window messages to popup repositioning, and returns a new MainView
 * backed by a MainViewModel. Dispose removes the message subscription and releases the view.
 * CanClose always refuses, and IsExecuteWork reports whether either work flag in FlashContext is
 * set.
 */
using GoogleAnalytics;
using GoogleAnalytics.WPF.Managed;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.socket;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.evrirex.flash.Controls;
using evritra.mivenor.service.evrirex.flash.ViewModels;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.themes.generic;
using evritra.themes.generic.AttachedProperty;
using evritra.themes.generic.Controls;
using evritra.themes.generic.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Dynamic;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

namespace evritra.mivenor.service.evrirex.flash
{
    /// <summary>
    /// Flash模块入口
    /// </summary>
    [Export(typeof(IPlugin))]
    [ExportMetadata("PluginId", "evrirex-plugin-Flash")]
    public class Plugin : PluginBase
    {
        /// <summary>
        /// Screen names and the event category used for analytics hits; FlashScreenName equals the
        /// PluginId export metadata.
        /// </summary>
        public static readonly String FlashScreenName = "evrirex-plugin-Flash";
        public static readonly String OtaFlashScreenName = "evrirex-plugin-Flash-otaFlash";
        public static readonly String RescueScreenName = "evrirex-plugin-Flash-rescue";
        public static readonly String Category = "Plugin-Flash";
        /// <summary>
        /// Static so that view models can send events without a Plugin reference; it stays null
        /// until a Plugin is constructed, and each construction replaces it.
        /// </summary>
        public static Tracker Tracker { get; private set; }

        private string adbPath = string.Empty;

        #region 构造函数
        [ImportingConstructor]
        public Plugin(IHost host)
        {
            _host = host;
            //添加资源
            Application.Current.Resources.MergedDictionaries.Add(FlashComponentResources.SingleInstance.ResourceDictionary);

            PluginStartupInfo pluginStartupInfo = host.GetService<PluginStartupInfo>(nameof(PluginStartupInfo));
            adbPath = pluginStartupInfo.AdbPath;

            //插件上下文初始化
            FlashContext.SingleInstance.Initialize(host);

            //获取语言配置文件
            ResourceDictionary languageConfig =
                (ResourceDictionary)XamlReader.Parse(
                    File.ReadAllText(
                        Path.Combine(FlashContext.SingleInstance.LanguageService.GetLanguageRootDir(),
                            "8ab04aa975e34f1ca4f9dc3a81374e2c")));
            // Merged after the theme dictionary, so for a duplicate key these language entries
            // win, because later merged dictionaries are searched first.
            Application.Current.Resources.MergedDictionaries.Add(languageConfig);

            Tracker = AnalyticsManager.Current.CreateTracker("UA-XXXXXXXXX-X");
            // A zero dispatch period sends each hit at once instead of batching hits.
            AnalyticsManager.Current.DispatchPeriod = TimeSpan.Zero;
            AnalyticsManager.Current.ReportUncaughtExceptions = true;
            AnalyticsManager.Current.AutoAppLifetimeMonitoring = true;
            AnalyticsManager.Current.PlatformTrackingInfo.OnTracking();

            Tracker.ScreenName = FlashScreenName;
        }
        #endregion

        #region 重写方法
        public override FrameworkElement CreateControl()
        {
            // The singletons capture the calling thread's dispatcher for later marshalling, so
            // CreateControl must run on the UI thread.
            Adorners.CurrentDispatcher = Dispatcher.CurrentDispatcher;
            mainwindow?.Close();
            mainwindow = new Window();
            FlashContext.SingleInstance.CurrentDispatcher = Dispatcher.CurrentDispatcher;
            HostProxy.SingleInstance.Initialize(_host, Dispatcher.CurrentDispatcher);

            // The wrapper of an earlier call is let go, so the host keeps one subscription.
            if (wrapper != null)
                FlashContext.SingleInstance.Host.WindowMessageGenerated -= wrapper.OnWindowMessageGenerated;
            wrapper = new WindowMessageEventWrapper();
            wrapper.WindowMessageGenerated += Wrapper_WindowMessageGenerated;
            FlashContext.SingleInstance.Host.WindowMessageGenerated += wrapper.OnWindowMessageGenerated;

            MainViewModel mainViewModel = new MainViewModel(FlashContext.SingleInstance.DeviceManager.GetConnectDeviceInfo());
            // The object initializer replaces the self DataContext set in the MainView constructor
            // with this view model.
            mainView = new MainView(adbPath) { DataContext = mainViewModel };
            return mainView;
        }

        private void Wrapper_WindowMessageGenerated(object sender, WindowMessageGeneratedEventArgs e)
        {
            // Repositioning is queued asynchronously on the dispatcher stored in CreateControl
            // rather than run on the thread that raised the message.
            FlashContext.SingleInstance.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                PopupManager.ResetPopupPosition(e.HWnd);
            }));
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribing stops the host from calling into this plugin after disposal.
            if (wrapper != null)
                FlashContext.SingleInstance.Host.WindowMessageGenerated -= wrapper.OnWindowMessageGenerated;
            mainwindow?.Close();
            if (mainView != null)
            {
                mainView.Dispose();
                mainView = null;
            }
        }

        public override bool CanClose()
        {
            return false;
        }
        public override bool IsExecuteWork()
        {
            return FlashContext.SingleInstance.IsExecuteOtaWork|| FlashContext.SingleInstance.IsExecuteRescueWork;
        }
        #endregion

        #region 私有化属性
        private MainView mainView;
        private IHost _host;
        private Window mainwindow;
        private WindowMessageEventWrapper wrapper;
        #endregion
    }
}
