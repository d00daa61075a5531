namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// The handlers a workflow's messages go to, each in turn on the sender's thread.
    /// </summary>
    public class MessageHandleObservers : ThreadSafeList<IMessageHandler>
    {
        public void Handle(Message msg)
        {
            IMessageHandler[] handlers;
            lock (syncObj)
            {
                handlers = values.ToArray();
            }
            foreach (IMessageHandler handler in handlers)
            {
                handler.Handle(msg);
            }
        }
    }
}
