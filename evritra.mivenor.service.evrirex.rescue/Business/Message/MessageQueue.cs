using System;
using System.Collections.Generic;

namespace evritra.mivenor.service.evrirex.rescue.Business.Message
{
    /// <summary>
    /// The messages a rescue collects instead of showing them; each one added is told through
    /// OnQueueChanged while the queue is monitored.
    /// </summary>
    public class MessageQueue
    {
        private static readonly MessageQueue instance = new MessageQueue();
        private readonly List<object> items = new List<object>();
        private bool monitoring = true;

        public static MessageQueue Instance
        {
            get { return instance; }
        }

        public event EventHandler<object> OnQueueChanged;

        public void Enqueue(object item)
        {
            bool notify;
            lock (items)
            {
                items.Add(item);
                notify = monitoring;
            }
            if (notify)
            {
                OnQueueChanged?.Invoke(this, item);
            }
        }

        /// <summary>
        /// Empties the queue and monitors it again.
        /// </summary>
        public void Clear()
        {
            lock (items)
            {
                items.Clear();
                monitoring = true;
            }
        }

        /// <summary>
        /// Keeps what is added but tells no one until the next Clear.
        /// </summary>
        public void StopMonitor()
        {
            lock (items)
            {
                monitoring = false;
            }
        }
    }
}
