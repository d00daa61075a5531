/*
 * Pairs a message consumer with a source that registers and unregisters such consumers.
 */
namespace evritra.mivenor.service.evrirex.vibeflash
{
    public interface IMessageHandler
    {
        void Handle(Message msg);
    }

    public interface IMessageSource
    {
        void AddHandler(IMessageHandler handler);
        void RemoveHandler(IMessageHandler handler);
    }
}
