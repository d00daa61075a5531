namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// A name and the value the web service knows it by.
    /// </summary>
    public class KeyValueModel
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
