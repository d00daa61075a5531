/*
 * Declares an attached property, RootMainWindow, through which any DependencyObject can carry a
 * reference to a Window, read and written with the static Get and Set accessors.
 */
using evritra.themes.generic.ResManager;
using evritra.themes.generic.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace evritra.themes.generic.Controls
{
    public class EvritraWindow
    {
        #region RootMainWindow

        /// <summary>
        /// Registered on EvritraWindow with a null default, so GetRootMainWindow returns null until
        /// a value is set; each change runs RootMainWindowPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty RootMainWindowProperty =
            DependencyProperty.RegisterAttached(
                "RootMainWindow",
                typeof(Window),
                typeof(EvritraWindow),
                new PropertyMetadata(null, new PropertyChangedCallback(RootMainWindowPropertyChanged))
            );

        public static Window GetRootMainWindow(DependencyObject obj)
        {
            return (Window)obj.GetValue(RootMainWindowProperty);
        }

        public static void SetRootMainWindow(DependencyObject obj, Window value)
        {
            obj.SetValue(RootMainWindowProperty, value);
        }

        private static void RootMainWindowPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var win = e.NewValue as Window;
        }

        #endregion
    }
}
