/*
 * Defaults for every IPlugin member but CreateControl: Init and Dispose do nothing, CanClose
 * allows closing, and IsExecuteWork reports no running work.
 */
using System.Windows;

namespace evritra.mivenor.service.framework.services
{
    public abstract class PluginBase : IPlugin
    {
        public virtual void Init(IHost host)
        {
        }

        public abstract FrameworkElement CreateControl();

        public virtual bool CanClose()
        {
            return true;
        }

        public virtual bool IsExecuteWork()
        {
            return false;
        }

        public virtual void Dispose()
        {
        }
    }
}
