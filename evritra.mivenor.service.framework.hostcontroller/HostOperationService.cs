/*
 * Keeps one status line per file name for the download panel, most recent first. The lines are
 * updated from DownloadManager events, marshalled onto the main window's dispatcher because the
 * collection is bound to a ListBox. The panel window is created on demand and reused while open.
 * Once closed it is dropped, so the next call builds a new one.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.services.Download;

namespace evritra.mivenor.service.framework.hostcontroller
{
    /// <summary>
    /// What the plug-ins may ask of the host's window: its download panel lists each download of
    /// the download manager with its last status.
    /// </summary>
    public class HostOperationService : IHostOperationService
    {
        private readonly Window mainWindow;
        private readonly ObservableCollection<string> downloads = new ObservableCollection<string>();
        private Window panel;

        public HostOperationService(Window mainWindow, DownloadManager downloadManager)
        {
            this.mainWindow = mainWindow;
            // BeginInvoke queues the update without blocking the thread that reports the download.
            downloadManager.DownloadStatusChanged += (sender, e) => mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Lines are keyed by the last path segment: a URL whose path ends in /a/rom.zip
                // gives "rom.zip", so two URLs ending in the same name share one line.
                string name = Path.GetFileName(new Uri(e.FileUrl).AbsolutePath);
                string line = downloads.FirstOrDefault(d => d.StartsWith(name + ": "));
                if (line != null)
                {
                    downloads.Remove(line);
                }
                // Removing then inserting at 0 moves the file to the top: after Started and then
                // Finished, the list holds only "rom.zip: Finished".
                downloads.Insert(0, name + ": " + e.Status);
            }));
        }

        public void ShowDownloadPanel()
        {
            // Invoke runs synchronously on the window's thread, so callers on any thread wait
            // until the panel is shown.
            mainWindow.Dispatcher.Invoke(() =>
            {
                if (panel == null)
                {
                    panel = new Window
                    {
                        Title = "Downloads",
                        Width = 420,
                        Height = 300,
                        Owner = mainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        ShowInTaskbar = false,
                        Content = new ListBox { ItemsSource = downloads }
                    };
                    // Clearing the field matters because a closed window cannot be shown again.
                    panel.Closed += (sender, e) => panel = null;
                }
                panel.Show();
                panel.Activate();
            });
        }
    }
}
