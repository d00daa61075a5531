using System;
using System.Net.Http;
using System.Text;
using evritra.mivenor.service.common.log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace evritra.mivenor.service.common.webservices
{
    /// <summary>
    /// Calls to the maker's web services: Work sends one request, Do runs a call and turns its
    /// failure into a null answer.
    /// </summary>
    public class BaseService
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Runs the call once and, when it fails, once more.
        /// </summary>
        public object Do(Func<object, object> call, object parameter)
        {
            return Do(call, parameter, 1);
        }

        /// <summary>
        /// Runs the call, and again up to retries more times while it fails; null when every try
        /// failed.
        /// </summary>
        public object Do(Func<object, object> call, object parameter, int retries)
        {
            string message;
            object result = null;
            for (int i = 0; i <= retries && !TryDo(call, parameter, out result, out message); i++)
            {
                LogHelper.LogInstance.Error("Web service call failed: " + message);
            }
            return result;
        }

        /// <summary>
        /// Runs the call once; message tells why it failed, or is empty. With logError the failure
        /// is also logged.
        /// </summary>
        public object Do(Func<object, object> call, object parameter, bool logError, out string message)
        {
            object result;
            if (!TryDo(call, parameter, out result, out message) && logError)
            {
                LogHelper.LogInstance.Error("Web service call failed: " + message);
            }
            return result;
        }

        /// <summary>
        /// Posts the parameter as JSON to the address and returns the JSON answer, or null for an
        /// empty one. Throws when the service cannot be reached or answers with an error.
        /// </summary>
        public object Work(object parameter, string url)
        {
            using (StringContent content = new StringContent(JsonConvert.SerializeObject(parameter), Encoding.UTF8, "application/json"))
            using (HttpResponseMessage response = client.PostAsync(url, content).Result)
            {
                response.EnsureSuccessStatusCode();
                string answer = response.Content.ReadAsStringAsync().Result;
                return string.IsNullOrWhiteSpace(answer) ? null : JToken.Parse(answer);
            }
        }

        private static bool TryDo(Func<object, object> call, object parameter, out object result, out string message)
        {
            try
            {
                result = call(parameter);
                message = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                result = null;
                message = (ex.InnerException ?? ex).Message;
                return false;
            }
        }
    }
}
