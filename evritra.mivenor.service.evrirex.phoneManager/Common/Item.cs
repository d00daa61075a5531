/*
 * Plain mutable data holder pairing an integer ID with a name.
 */
namespace evritra.mivenor.service.evrirex.phoneManager.Common
{
    public class Item
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
