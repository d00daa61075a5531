using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace evritra.mivenor.service.common.utilities
{
    /// <summary>
    /// WindowDialog Helper 
    /// </summary>
    public class DialogWindowHelper
    {

        /// <summary>
        /// EnableWindow Function
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool EnableWindow(IntPtr hwnd, bool enable);

        /// <summary>
        /// Show Dialog Window
        /// </summary>
        /// <param name="dialogWindow">WINDOW object to be shown</param>
        /// <param name="ownerHandle">Window handle of the parent of dialogWindow</param>
        /// <param name="forceEnable">Whether to enable the parent window or not after dialog closed</param>
        public static bool? ShowDialog(Window dialogWindow, IntPtr ownerHandle, bool forceEnable = true)
        {
            var wih = new WindowInteropHelper(dialogWindow);
            // CenterOwner at the next line needs this owner handle set first.
            wih.Owner = ownerHandle;
            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialogWindow.ShowInTaskbar = false;

            bool? dialogResult = null;
            try
            {
                // The parent is disabled by hand because a window owned through a native handle is
                // not disabled by WPF's ShowDialog, so clicks could reach it while the dialog is
                // open.
                EnableWindow(ownerHandle, false);
                dialogResult = dialogWindow.ShowDialog();
            }
            finally
            {
                // Runs even when ShowDialog throws, so a failed dialog leaves the parent usable;
                // pass false only when the caller re-enables it later.
                if (forceEnable)
                {
                    EnableWindow(ownerHandle, true);
                }
            }

            return dialogResult;
        }

    }
}
