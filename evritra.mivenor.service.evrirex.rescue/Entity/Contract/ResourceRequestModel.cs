/*
 * Keeps a request's parameters in one dictionary and turns them into a single JSON object on
 * demand. Every access locks that same dictionary, so callers on different threads see whole
 * updates. AddParameter replaces a key's old value, and removing or reading an absent key raises
 * no error.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// The parameters of a resource request, sent as JSON.
    /// </summary>
    public class ResourceRequestModel
    {
        /// <summary>
        /// Sorted by key, so the JSON always lists the keys in the same order, whatever order they
        /// were added in.
        /// </summary>
        private readonly SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();

        public string RequestParams
        {
            get
            {
                lock (parameters)
                {
                    return JsonConvert.SerializeObject(parameters);
                }
            }
        }

        public void AddParameter(string key, string value)
        {
            lock (parameters)
            {
                parameters[key] = value;
            }
        }

        public void RemoveParameter(string key)
        {
            lock (parameters)
            {
                parameters.Remove(key);
            }
        }

        /// <summary>
        /// Null when the parameter is not set.
        /// </summary>
        public string GetParameter(string key)
        {
            lock (parameters)
            {
                string value;
                return parameters.TryGetValue(key, out value) ? value : null;
            }
        }

        public void Clear()
        {
            lock (parameters)
            {
                parameters.Clear();
            }
        }
    }
}
