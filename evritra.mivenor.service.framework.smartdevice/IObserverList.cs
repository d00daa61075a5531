/*
 * Generic contract for registering and unregistering observers of type T.
 */
namespace evritra.mivenor.service.framework.smartdevice
{
    public interface IObserverList<T>
    {
        void Add( T observer);
        void Remove(T observer);
    }
}
