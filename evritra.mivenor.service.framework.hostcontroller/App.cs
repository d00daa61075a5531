/*
 * Builds the running host at startup. Each setting is read with a fallback. The shared services
 * are registered by name in Host before the device scan starts. Then the configured plug-in is
 * loaded and its control becomes the window's content. Host is static so HostExport can hand it to
 * plug-ins, and it must be set before the plug-in is loaded. Closing the main window ends the
 * program, disposes the plug-in and stops the scan.
 */
using System;
using System.IO;
using System.Windows;
using evritra.mivenor.service.common.webservices;
using evritra.mivenor.service.framework.download;
using evritra.mivenor.service.framework.services;

namespace evritra.mivenor.service.framework.hostcontroller
{
    /// <summary>
    /// The program's start: reads settings.json, starts the device scan, loads the plug-in its
    /// settings name and shows the plug-in's screen in the main window.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Set once in OnStartup and read by HostExport; it is null until then.
        /// </summary>
        public static Host Host { get; private set; }

        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // With OnMainWindowClose, other open windows, such as the download panel, do not keep
            // the process alive once the main window closes.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Without an AdbPath setting the bare name "adb" is used; the same value goes to the
            // runner and, through PluginStartupInfo, to the plug-ins.
            string adbPath = Setting("AdbPath", "adb");
            AdbCmdRunner.RunPath = adbPath;

            MainWindow window = new MainWindow();
            MainWindow = window;
            DeviceManager deviceManager = new DeviceManager();
            // Host takes the window's handle, which it creates here before the window is shown.
            Host = new Host(window);
            Host.AddService(nameof(PluginStartupInfo), new PluginStartupInfo { AdbPath = adbPath });
            Host.AddService(nameof(DeviceManager), deviceManager);
            DownloadManager downloadManager = new DownloadManager(DownloadService.DefaultFolder);
            Host.AddService(nameof(DownloadManager), downloadManager);
            Host.AddService(nameof(IHostOperationService), new HostOperationService(window, downloadManager));
            Host.AddService(nameof(ILanguage), new LanguageService(Path.Combine(AppContext.BaseDirectory, Setting("LanguageDir", "Language")), Setting("Language", "en-US")));
            // The scan starts before the plug-in loads, so the plug-in may miss earlier changes;
            // FireDeviceStatusChanged repeats the current status.
            deviceManager.Start();

            // A PluginDir of "." means the program's own folder; with no PluginId setting the id
            // is empty.
            PluginInfo pluginInfo = new PluginInfo
            {
                PluginDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, Setting("PluginDir", "."))),
                PluginID = Setting("PluginId", string.Empty)
            };
            Plugin plugin = new PluginContainer().Load(pluginInfo);
            if (plugin == null)
            {
                MessageBox.Show("The plug-in " + pluginInfo.PluginID + " was not found in " + pluginInfo.PluginDir + ".", window.Title);
                Shutdown();
                return;
            }
            window.Content = plugin.Instance.CreateControl();
            window.Closed += (sender, args) =>
            {
                // The plug-in is disposed before the scan stops.
                plugin.Instance.Dispose();
                deviceManager.Stop();
            };
            window.Show();
        }

        private static string Setting(string key, string fallback)
        {
            // Only a null result takes the fallback; an empty string found in the settings is
            // kept.
            return Configurations.GetConfig("AppConfig", key) ?? fallback;
        }
    }
}
