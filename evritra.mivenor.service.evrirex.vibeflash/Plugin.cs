/*
 * Plugin entry point used by the host. The constructor keeps the connected device's info, sets up
 * the shared flash context, and stores the analytics tracker. Init adds the plugin's resources to
 * the application, registers the host, and reads the adb path. CreateControl then builds the
 * flashing frame from the adb path and device info, so Init must run before it.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.evrirex.vibeflash.Controls;
using System.Windows;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class Plugin : PluginBase
    {
        private UpdateRomFrame updateRomFrame;
        private DeviceInfoModel _connectDeviceInfo;
        /// <summary>
        /// Shared by all instances and set by the first constructor call that finds it still null.
        /// </summary>
        public static GoogleAnalytics.Tracker Tracker { get; private set; }

        public override void Init(IHost host)
        {
            Application.Current.Resources.MergedDictionaries.Add(VibeFlashComponentResources.SingleInstance.ResourceDictionary);
            HostHelper.Instance = host;
            PluginStartupInfo plgInfo = host.GetService<PluginStartupInfo>("PluginStartupInfo");
            // If Init has not run, adbPath stays empty and CreateControl passes an empty string to
            // the frame.
            this.adbPath = plgInfo.AdbPath;
            System.Diagnostics.Trace.WriteLine("Execute OnekeyFlash Construct");
        }
        string adbPath = string.Empty;

        public Plugin(evritra.mivenor.service.evrirex.flash.common.FlashContext context, DeviceInfoModel connectDeviceInfo, GoogleAnalytics.Tracker tracker)
        {
            _connectDeviceInfo = connectDeviceInfo;
            VibeFlashContext.Initialize(context);
            if (null == Plugin.Tracker)
            {
                Plugin.Tracker = tracker;
            }
        }

        public override FrameworkElement CreateControl()
        {
            LogHelper.LogInstance.Info("OnekeyFlash.Plugin.CreateControl(): Create OnekeyFlash FrameworkElement");
            // Each call makes a new frame and replaces the stored one, and Dispose only disposes
            // the stored frame.
            this.updateRomFrame = new UpdateRomFrame(adbPath, _connectDeviceInfo);
            return this.updateRomFrame;
        }

        public override void Dispose()
        {
            base.Dispose();
            if (null != this.updateRomFrame)
            {
                this.updateRomFrame.Dispose();
                this.updateRomFrame = null;
            }
        }

        /// <summary>
        /// Always false, whatever state the flash is in.
        /// </summary>
        public override bool CanClose()
        {
            return false;
        }

        public static readonly string Category = "evrirex-plugin-Flash-OtaFlash";

        /// <summary>
        /// Passes on the shared static flag that says whether work is under way.
        /// </summary>
        public override bool IsExecuteWork()
        {
            return StaticHelper.IsExecuteWork;
        }
    }

}
