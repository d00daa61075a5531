using System;
using System.Windows;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// The Update plug-in's resources: its popup templates and images.
    /// </summary>
    public class VibeFlashComponentResources
    {
        private static VibeFlashComponentResources _singleInstance;

        private VibeFlashComponentResources()
        {
            ResourceDictionary = new ResourceDictionary();
            ResourceDictionary.Source = new Uri("/evritra.mivenor.service.evrirex.flash;component/vibeflash/Themes/VibeFlash.xaml", UriKind.Relative);
        }

        public static VibeFlashComponentResources SingleInstance
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new VibeFlashComponentResources();
                }
                return _singleInstance;
            }
        }

        public ResourceDictionary ResourceDictionary { get; private set; }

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
