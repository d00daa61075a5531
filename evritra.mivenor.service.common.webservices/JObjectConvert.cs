using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace evritra.mivenor.service.common.webservices
{
    public static class JObjectConvert
    {
        /// <summary>
        /// A web service answer as T: default(T) for no answer.
        /// </summary>
        public static T ToObject<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            JToken token = value as JToken;
            return token != null ? token.ToObject<T>() : JsonConvert.DeserializeObject<T>(value.ToString());
        }
    }
}
