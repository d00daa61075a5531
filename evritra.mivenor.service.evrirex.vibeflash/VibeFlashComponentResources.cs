/*
 * Holds the Update plug-in's single ComponentResources, loaded from the VibeFlash.xaml resource
 * dictionary. The private constructor means only SingleInstance creates it, on its first read, and
 * later reads return that same object; the property hides the base class's SingleInstance.
 */
using evritra.themes.generic.ResManager;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// The Update plug-in's resources: its popup templates and images.
    /// </summary>
    public class VibeFlashComponentResources : ComponentResources
    {
        private static VibeFlashComponentResources _singleInstance;

        private VibeFlashComponentResources() : base("/evritra.mivenor.service.evrirex.flash;component/vibeflash/Themes/VibeFlash.xaml")
        {
        }

        public static new VibeFlashComponentResources SingleInstance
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
    }
}
