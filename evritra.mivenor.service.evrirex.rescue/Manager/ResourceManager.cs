using System.Collections.Generic;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;
using evritra.mivenor.service.evrirex.rescue.ServiceProxy;

namespace evritra.mivenor.service.evrirex.rescue.manager
{
    /// <summary>
    /// The rescue catalogue as the wizard asks for it, from the web service.
    /// </summary>
    public class ResourceManager
    {
        private static readonly ResourceManager instance = new ResourceManager();

        public static ResourceManager SingleInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// The categories with their brands; null when the service gives none.
        /// </summary>
        public object GetCategoryBrands()
        {
            return WebServiceProxy.SingleInstance.GetCategoryBrands();
        }

        public DeviceModelInfoListModel GetProducts(string category, string brand)
        {
            return WebServiceProxy.SingleInstance.GetProducts(new Dictionary<string, string> { { "category", category }, { "brand", brand } });
        }

        public DeviceModelInfoModel GetRescueRecipeContent(string modelName)
        {
            return WebServiceProxy.SingleInstance.GetRescueRecipeContent(modelName);
        }

        public ResourceResponseModel GetRescueResources(ResourceRequestModel requestParams)
        {
            return WebServiceProxy.SingleInstance.GetRescueResources(requestParams);
        }
    }
}
