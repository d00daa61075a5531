/*
 * Keeps one shared list of message handlers. Add and Remove change it under its lock, and Notify
 * copies it under the same lock and then calls each handler outside the lock.
 */
using System.Collections.Generic;

namespace evritra.mivenor.service.framework.smartdevice
{
    /// <summary>
    /// The handlers that hear a recipe's messages; each message goes to every handler in the order
    /// they were added.
    /// </summary>
    public class MessageHandlerHelper : IMessageHandlerList
    {
        private static readonly MessageHandlerHelper instance = new MessageHandlerHelper();
        private readonly List<IMessageHandler> handlers = new List<IMessageHandler>();

        public static MessageHandlerHelper Instance
        {
            get { return instance; }
        }

        public void Add(IMessageHandler observer)
        {
            lock (handlers)
            {
                // A handler added twice is kept only once, so it hears each message once.
                if (!handlers.Contains(observer))
                {
                    handlers.Add(observer);
                }
            }
        }

        public void Remove(IMessageHandler observer)
        {
            lock (handlers)
            {
                handlers.Remove(observer);
            }
        }

        public void Notify(string tag, object content)
        {
            IMessageHandler[] current;
            lock (handlers)
            {
                // Because handlers run over the copy, a handler can add or remove handlers while
                // it is being called, and the lock is not held while any handler runs.
                current = handlers.ToArray();
            }
            foreach (IMessageHandler handler in current)
            {
                handler.Do(tag, content);
            }
        }
    }
}
