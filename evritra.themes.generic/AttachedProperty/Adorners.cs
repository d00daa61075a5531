using System.Windows.Threading;

namespace evritra.themes.generic.AttachedProperty
{
    /// <summary>
    /// The dispatcher of the UI thread that the theme's popups and masks run on.
    /// </summary>
    public static class Adorners
    {
        public static Dispatcher CurrentDispatcher { get; set; }
    }
}
