/*
 * Fetches rescue-related data such as brands, device models, recipes, hardware codes, resources,
 * step tips and help prompts, and reports rescue flash information, through one shared instance.
 * Each public method reads an endpoint URL from Configurations by key and passes a lambda calling
 * Work with that URL to the inherited Do method, together with the request parameter. Results come
 * back as objects that are either deserialized from their string form with JsonHelper or converted
 * with JObjectConvert into the model types. Several methods return null when Do returns null, so
 * callers must check for it.
 */
using System.Collections.Generic;
using evritra.mivenor.service.common.webservices.Services;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;
using System.Threading;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.common.webservices;
namespace evritra.mivenor.service.evrirex.rescue.ServiceProxy
{
    public class WebServiceProxy:BaseService
    {
        /// <summary>
        /// Backing field for SingleInstance; it stays null until the property is first read.
        /// </summary>
        private static WebServiceProxy _webServiceProxy;
        private  string webApiBaseUrl = string.Empty;
        private WebServiceProxy()
        {
            // Reads the WebApiUrl entry of the AppConfig section once, when the single instance is
            // built, so HostProxy must be ready before first access.
            webApiBaseUrl = HostProxy.SingleInstance.ConfigService.GetConfig("AppConfig", "WebApiUrl");
        }
        /// <summary>
        /// Creates the instance on first read and returns the same object afterwards.
        /// </summary>
        public static WebServiceProxy SingleInstance
        {
            get
            {
                if (_webServiceProxy == null)
                {
                    _webServiceProxy = new WebServiceProxy();
                }
                return _webServiceProxy;
            }
        }

      
        public object GetCategoryBrands()
        {
            string url = Configurations.GetConfig("webservice_rescue_categorybrand");
            // The raw result of Do is returned unconverted, and null is passed as the request
            // parameter.
            return Do(parameter => Work(parameter, url),null);
        }

       
        public List<KeyValueModel> GetAllBrands(string category)
        {
            string url = Configurations.GetConfig("webservice_rescue_brands");
            // The category is sent as a single-entry dictionary under the key "category".
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("category",category);
            var res = Do(parameter => Work(parameter, url),param);
            // A null result is passed through as null rather than deserialized.
            if (res is null)
                return null;
            return JsonHelper.DeserializeJson2Object<List<KeyValueModel>>(res.ToString());
        }

        public DeviceModelInfoListModel GetProducts(object parameters)
        {
            string url = Configurations.GetConfig("webservice_rescuemodellist");
            var res = Do(parameter => Work(parameter, url),parameters);
            if (res is null)
                return null;
            return JsonHelper.DeserializeJson2Object<DeviceModelInfoListModel>(res.ToString());

        }

        public DeviceModelInfoListModel GetModelNameList()
        {
            string url = Configurations.GetConfig("webservice_modelname");
            var res = Do(parameter => Work(parameter, url),null);
            if (res is null)
                return null;
            return JsonHelper.DeserializeJson2Object<DeviceModelInfoListModel>(res.ToString());

        }

        public DeviceModelInfoListModel GetDeviceModelByBrand(object aparams)
        {
            // The URL is looked up inside the lambda, so the config key is read each time Do
            // invokes it.
            object  result= Do(parameter => {
                string url = Configurations.GetConfig("webservice_rescuemodellist");
                return Work(parameter, url);
            }, aparams);
            if (result is null)
                return null;
            return JsonHelper.DeserializeJson2Object<DeviceModelInfoListModel>(result.ToString());
        }

        public DeviceModelInfoModel GetRescueRecipeContent(object modelname)
        {
            // retryCount of 3 with a pre-decrement check allows up to four calls: counts 3, 2, 1
            // and 0 each pass the check, and the loop ends at -1.
            object result = null;int retryCount = 3;
            do
            {
                result = Do(parameter => {
                    string url = Configurations.GetConfig("webservice_rescuerecipe");
                    return Work(parameter, url);
                }, modelname,0);
                if (result != null) break;
                // With a predicate that is always false, SpinUntil returns only at the 50 ms
                // timeout, so this is a fixed pause after each null result, including the last one
                // before giving up.
                SpinWait.SpinUntil(()=>false,50);
            } while (--retryCount >= 0);
            if (result is null)
                return null;
            return JsonHelper.DeserializeJson2Object<DeviceModelInfoModel>(result.ToString());
        }

        public HWCodeResponseModel GetHWCodeList(HWCodeRequestModel parameter)
        {
            // Whatever Do returns, including null, is handed straight to JObjectConvert without a
            // null check here.
            return JObjectConvert.ToObject<HWCodeResponseModel>(Do(p => {
                string url = Configurations.GetConfig("webservice_hwcode");
                return Work(p, url);
            },parameter));
        }
        public void SyncRescueFlashInfo(RescueDeviceInfoModel parameter)
        {
            string message;
            // Both the returned object and the out message are discarded, so the caller gets no
            // signal of success or failure.
            Do(p => {
                string url = Configurations.GetConfig("webservice_syncRescueInfo");
                return Work(p, url);
            }, parameter, true, out message);
        }

        public ResourceResponseModel GetEvritraResources(EvritraResourceRequestModel parameter)
        {
            return JObjectConvert.ToObject<ResourceResponseModel>(Do(p => {
                string url = Configurations.GetConfig("webservice_lenovoresources");
                return Work(p, url);
            }, parameter));
        }
        public ResourceResponseModel GetMotoResources(MotoResourceRequestModel parameter)
        {
            return JObjectConvert.ToObject<ResourceResponseModel>(Do(p => {
                string url = Configurations.GetConfig("webservice_motoresources");
                return Work(p, url);
            }, parameter));
        }

        /// <summary>
        /// 通用资源获取接口
        /// </summary>
        public ResourceResponseModel GetRescueResources(ResourceRequestModel parameter)
        {
            // RequestParams is a JSON string that is parsed into a generic object first, so the
            // service receives its parsed contents rather than the wrapper model.
            var requestParams=JsonHelper.DeserializeJson2Object<object>(parameter.RequestParams);
            return JObjectConvert.ToObject<ResourceResponseModel>(Do(p => {
                string url = Configurations.GetConfig("webservice_resources");
                return Work(p, url);
            }, requestParams));
        }

        /// <summary>
        /// With no argument, aParams stays null and is passed to Do as null.
        /// </summary>
        public List<StepTipsResponseModel> GetStepTips(object aParams = null)
        {
            return JObjectConvert.ToObject<List<StepTipsResponseModel>>(Do(p => {
                string url = Configurations.GetConfig("webservice_stepTips");
                return Work(p, url);
            },aParams));
        }

        public HelpPromptResponseListModel GetHelp(string group)
        {
            // The group name is wrapped in a request model rather than sent as a bare string.
            var hpmodel = new HelpPromptRequestModel();
            hpmodel.GroupName = group;
            return JObjectConvert.ToObject<HelpPromptResponseListModel>(Do(p => {
                string url = Configurations.GetConfig("webservice_help");
                return Work(p, url);
            }, hpmodel));
        }
    }
}
