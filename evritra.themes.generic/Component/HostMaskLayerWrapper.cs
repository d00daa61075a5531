using System;
using System.Windows;
using System.Windows.Media;

namespace evritra.themes.generic.Component
{
    /// <summary>
    /// Dims the host's window behind a popup while the popup is up.
    /// </summary>
    public class HostMaskLayerWrapper
    {
        /// <summary>
        /// When the mask goes: OperationAutomatic when the popup closes, for a popup that is only
        /// shown; DoNothing and OperationPendent when the work given to ProcessWithMask returns,
        /// for a popup shown as a dialog inside it.
        /// </summary>
        public enum CloseMaskOperation
        {
            DoNothing,
            OperationAutomatic,
            OperationPendent
        }

        private readonly Window hostWindow;
        private Window popup;
        private bool showMask;
        private bool maskTopmost;
        private CloseMaskOperation closeOperation;

        public HostMaskLayerWrapper(Window hostWindow)
        {
            this.hostWindow = hostWindow;
        }

        public HostMaskLayerWrapper New(Window popup, bool showMask, bool maskTopmost, WindowStartupLocation location, CloseMaskOperation closeOperation)
        {
            HostMaskLayerWrapper wrapper = new HostMaskLayerWrapper(hostWindow);
            wrapper.popup = popup;
            wrapper.showMask = showMask;
            wrapper.maskTopmost = maskTopmost;
            wrapper.closeOperation = closeOperation;
            popup.WindowStartupLocation = location;
            return wrapper;
        }

        /// <summary>
        /// Shows the mask over the host's window, runs the work that shows the popup, and takes
        /// the mask away as the close operation says.
        /// </summary>
        public void ProcessWithMask(Action work)
        {
            Window mask = null;
            if (showMask && hostWindow != null && hostWindow.IsVisible)
            {
                mask = new Window
                {
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    Topmost = maskTopmost,
                    Background = new SolidColorBrush(Color.FromArgb(0x66, 0, 0, 0)),
                    Owner = hostWindow,
                    Left = hostWindow.Left,
                    Top = hostWindow.Top,
                    Width = hostWindow.ActualWidth,
                    Height = hostWindow.ActualHeight
                };
                mask.Show();
                if (popup.Owner == null && new System.Windows.Interop.WindowInteropHelper(popup).Owner == IntPtr.Zero)
                {
                    popup.Owner = mask;
                }
            }
            if (mask != null && closeOperation == CloseMaskOperation.OperationAutomatic)
            {
                popup.Closed += (sender, e) => mask.Close();
            }
            try
            {
                work();
            }
            finally
            {
                if (mask != null && closeOperation != CloseMaskOperation.OperationAutomatic)
                {
                    mask.Close();
                }
            }
        }
    }
}
