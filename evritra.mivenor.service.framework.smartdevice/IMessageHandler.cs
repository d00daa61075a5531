/*
 * Defines handlers that take a tag and content, and an internal observer list that notifies them.
 */
using System.Collections.Concurrent;

namespace evritra.mivenor.service.framework.smartdevice
{
    public interface IMessageHandler
    {
        string HandlerID { get; }
        void Do(string tag, object content);
    }

    internal interface IMessageHandlerList : IObserverList<IMessageHandler>
    {
        void Notify(string tag, object content);
    }
}
