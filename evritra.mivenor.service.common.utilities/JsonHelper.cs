using Newtonsoft.Json;

namespace evritra.mivenor.service.common.utilities
{
    public static class JsonHelper
    {
        /// <summary>
        /// A JSON text as a dynamic tree, so that members are read by name; null for empty text.
        /// </summary>
        public static dynamic DeserializeJson2Object(string json)
        {
            return JsonConvert.DeserializeObject(json ?? string.Empty);
        }

        public static T DeserializeJson2Object<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string SerializeObject2Json(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
