using System.Windows;

namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// A plug-in: a screen the host shows in its window.
    /// </summary>
    public interface IPlugin
    {
        void Init(IHost host);

        FrameworkElement CreateControl();

        /// <summary>
        /// False while closing would break the plug-in's work.
        /// </summary>
        bool CanClose();

        bool IsExecuteWork();

        void Dispose();
    }
}
