using System;
using System.Windows;

namespace evritra.themes.generic.ResManager
{
    /// <summary>
    /// The theme's resources: the popup templates and images.
    /// </summary>
    public class ComponentResources
    {
        private static ComponentResources _singleInstance;

        private ComponentResources()
        {
            ResourceDictionary = new ResourceDictionary();
            ResourceDictionary.Source = new Uri("/evritra.mivenor.service.evrirex.flash;component/ThemesGeneric/ComponentResources.xaml", UriKind.Relative);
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
