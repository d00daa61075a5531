using System.Collections.Generic;

namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// The models the rescue catalogue lists.
    /// </summary>
    public class DeviceModelInfoListModel
    {
        public List<DeviceModelInfoModel> ModelList { get; set; }
    }
}
