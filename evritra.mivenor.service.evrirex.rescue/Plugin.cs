/*
 * Hosts the rescue flashing UI as a plugin. The constructor sets up the shared rescue flash
 * context and keeps a tracker in a static property. Init adds the rescue resource dictionary to
 * the application's merged resources. CreateControl builds the main view with a fresh view model.
 * Dispose releases the view that CreateControl created.
 */
using System.Windows;
using System.Windows.Threading;
using GoogleAnalytics;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.evrirex.rescue.Business;
using evritra.mivenor.service.evrirex.rescue.Controls;
using evritra.mivenor.service.evrirex.rescue.ViewModels;
using evritra.mivenor.service.evrirex.rescue.common;
using evritra.mivenor.service.evrirex.flash.common;

namespace evritra.mivenor.service.evrirex.rescue
{
    public class Plugin : PluginBase
    {
        public static readonly string Category = "evrirex-plugin-Flash-Rescue";

        private MainView m_BrickFlashFrame;
        public static Dispatcher MainDispatcher { get; private set; }

        public static Tracker Tracker { get; private set; }

        public override void Init(IHost host)
        {
            Application.Current.Resources.MergedDictionaries.Add(RescueComponentResources.SingleInstance.ResourceDictionary);
        }
        public Plugin(FlashContext context, Tracker tracker)
        {
            RescueFlashContext.Initialize(context);
            // Tracker is static, so only the first constructed plugin's tracker is stored; later
            // instances leave it unchanged.
            if (Tracker == null)
            {
                Tracker = tracker;
            }
        }
        public override FrameworkElement CreateControl()
        {
            // Records the dispatcher of whichever thread builds the view and exposes it statically
            // so other code can reach the UI thread.
            MainDispatcher = Dispatcher.CurrentDispatcher;
            m_BrickFlashFrame = new MainView()
            {
                DataContext = new MainViewModel()
            };
            return m_BrickFlashFrame;
        }

        public override void Dispose()
        {
            m_BrickFlashFrame.Dispose();
            base.Dispose();
        }

        public override bool CanClose()
        {
            // Always refuses close requests, whatever the current state.
            return false;
        }

        public override bool IsExecuteWork()
        {
            // Reports the shared CommonHelper flag rather than any state held by this plugin.
            return CommonHelper.IsExecuteWork;
        }
    }
}
