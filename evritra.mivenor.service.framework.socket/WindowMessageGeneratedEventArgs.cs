using System;

namespace evritra.mivenor.service.framework.socket
{
    /// <summary>
    /// A window message of the host's main window, relayed to the plug-ins.
    /// </summary>
    [Serializable]
    public class WindowMessageGeneratedEventArgs : EventArgs
    {
        public IntPtr HWnd { get; set; }
    }
}
