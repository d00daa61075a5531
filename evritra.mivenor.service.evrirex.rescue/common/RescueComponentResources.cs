/*
 * Holds the Rescue plug-in's single ComponentResources, loaded from the Rescue.xaml resource
 * dictionary. The private constructor means only SingleInstance creates it, on its first read, and
 * every later read returns that same object.
 */
using evritra.themes.generic.ResManager;

namespace evritra.mivenor.service.evrirex.rescue.common
{
    /// <summary>
    /// The Rescue plug-in's resources: its images.
    /// </summary>
    public class RescueComponentResources : ComponentResources
    {
        private static RescueComponentResources _singleInstance;

        private RescueComponentResources() : base("/evritra.mivenor.service.evrirex.flash;component/rescue/Themes/Rescue.xaml")
        {
        }

        /// <summary>
        /// This property hides the base class's SingleInstance, so code that reads it through this
        /// type gets the Rescue resources.
        /// </summary>
        public static new RescueComponentResources SingleInstance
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
    }
}
