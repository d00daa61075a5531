using System;
using System.Runtime.InteropServices;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    public static class User32API
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        /// <summary>
        /// The active window of the calling thread: the host's window on the UI thread.
        /// </summary>
        public static IntPtr GetCurrentWindowHandle()
        {
            return GetActiveWindow();
        }
    }
}
