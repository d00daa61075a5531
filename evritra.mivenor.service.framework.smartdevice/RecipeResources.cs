using System;
using System.Collections.Generic;
using System.IO;
using evritra.mivenor.service.framework.download;

namespace evritra.mivenor.service.framework.smartdevice
{
    /// <summary>
    /// The files and values a recipe runs with, by key. The recipe's steps read them as "$key".
    /// A file given by its download address stands for the downloaded file in the program's
    /// download folder, or for the folder it was unzipped into.
    /// </summary>
    public class RecipeResources
    {
        public const string Rom = "Rom";
        public const string Tool = "TooL";
        public const string CountryCode = "CountryCode";

        public Dictionary<string, string> Resources { get; private set; }

        public RecipeResources()
        {
            Resources = new Dictionary<string, string>();
        }

        public void AddResource(string key, string uri)
        {
            Uri address;
            if (Uri.TryCreate(uri, UriKind.Absolute, out address) && (address.Scheme == Uri.UriSchemeHttp || address.Scheme == Uri.UriSchemeHttps))
            {
                string file = DownloadService.GetFilePath(DownloadService.DefaultFolder, uri);
                string unzipped = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file));
                uri = file.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) && Directory.Exists(unzipped) ? unzipped : file;
            }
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
