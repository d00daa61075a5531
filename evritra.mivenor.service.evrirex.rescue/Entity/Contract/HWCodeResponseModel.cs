using System.Collections.Generic;

namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// The hardware codes of a model.
    /// </summary>
    public class HWCodeResponseModel
    {
        public string ModelName { get; set; }

        public List<string> HWCodes { get; set; }
    }
}
