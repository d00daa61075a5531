namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// Asks for a model's rescue files by its model name.
    /// </summary>
    public class MotoResourceRequestModel
    {
        public string ModelName { get; set; }
    }
}
