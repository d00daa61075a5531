namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// Asks for the hardware codes of a model.
    /// </summary>
    public class HWCodeRequestModel
    {
        public string ModelName { get; set; }
    }
}
