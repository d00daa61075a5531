using System;
using System.Windows;
using System.Windows.Interop;
using evritra.themes.generic.Controls;

namespace evritra.themes.generic.AttachedProperty
{
    /// <summary>
    /// Keeps the popups centred on the window that owns them when it moves or changes its size.
    /// </summary>
    public static class PopupManager
    {
        private const int WM_MOVE = 0x0003;
        private const int WM_SIZE = 0x0005;

        /// <summary>
        /// Centres every open popup owned by the window of this handle on it again.
        /// </summary>
        public static void ResetPopupPosition(IntPtr ownerHandle)
        {
            HwndSource source = HwndSource.FromHwnd(ownerHandle);
            Window owner = source == null ? null : source.RootVisual as Window;
            if (owner == null || Application.Current == null)
            {
                return;
            }
            foreach (Window window in Application.Current.Windows)
            {
                EvritraPopupWindow popup = window as EvritraPopupWindow;
                if (popup != null && popup.IsVisible && (popup.Owner == owner || new WindowInteropHelper(popup).Owner == ownerHandle))
                {
                    popup.Left = owner.Left + (owner.ActualWidth - popup.ActualWidth) / 2;
                    popup.Top = owner.Top + (owner.ActualHeight - popup.ActualHeight) / 2;
                }
            }
        }

        /// <summary>
        /// A window hook that does the above when the window moves or changes its size.
        /// </summary>
        public static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOVE || msg == WM_SIZE)
            {
                ResetPopupPosition(hwnd);
            }
            return IntPtr.Zero;
        }
    }
}
