using System;
using System.Windows;

namespace evritra.themes.generic.ResManager
{
    /// <summary>
    /// The theme's resources: the popup templates and images. The plug-ins' resources are the
    /// same, each over its own dictionary.
    /// </summary>
    public class ComponentResources
    {
        private static ComponentResources _singleInstance;

        private ComponentResources() : this("/evritra.mivenor.service.evrirex.flash;component/ThemesGeneric/ComponentResources.xaml")
        {
        }

        protected ComponentResources(string source)
        {
            ResourceDictionary = new ResourceDictionary();
            ResourceDictionary.Source = new Uri(source, UriKind.Relative);
        }

        public static ComponentResources SingleInstance
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new ComponentResources();
                }
                return _singleInstance;
            }
        }

        public ResourceDictionary ResourceDictionary { get; private set; }

        /// <summary>
        /// Null for a key the dictionary lacks.
        /// </summary>
        public Object GetResource(Object key)
        {
            if (ResourceDictionary.Contains(key))
            {
                return ResourceDictionary[key];
            }
            return null;
        }
    }
}
