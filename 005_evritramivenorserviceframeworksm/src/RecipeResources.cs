using System.Collections.Generic;

namespace evritra.mivenor.service.framework.smartdevice
{
    /// <summary>
    /// The files and values a recipe runs with, by key. The recipe's steps read them as "$key".
    /// </summary>
    public class RecipeResources
    {
        public const string Rom = "Rom";
        public const string TooL = "TooL";
        public const string CountryCode = "CountryCode";

        public Dictionary<string, string> Resources { get; private set; }

        public RecipeResources()
        {
            Resources = new Dictionary<string, string>();
        }

        public void AddResource(string key, string uri)
        {
            Resources[key] = uri;
        }

        /// <summary>
        /// Null when the key was not added.
        /// </summary>
        public string GetResource(string key)
        {
            string value;
            return Resources.TryGetValue(key, out value) ? value : null;
        }
    }
}
