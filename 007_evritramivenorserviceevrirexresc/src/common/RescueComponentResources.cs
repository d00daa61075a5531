using System;
using System.Windows;

namespace evritra.mivenor.service.evrirex.rescue.common
{
    /// <summary>
    /// The Rescue plug-in's resources: its images.
    /// </summary>
    public class RescueComponentResources
    {
        private static RescueComponentResources _singleInstance;

        private RescueComponentResources()
        {
            ResourceDictionary = new ResourceDictionary();
            ResourceDictionary.Source = new Uri("/evritra.mivenor.service.evrirex.flash;component/rescue/Themes/Rescue.xaml", UriKind.Relative);
        }

        public static RescueComponentResources SingleInstance
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new RescueComponentResources();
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
