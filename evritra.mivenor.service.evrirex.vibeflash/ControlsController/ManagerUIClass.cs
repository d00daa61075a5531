using System.Collections.Generic;
using System.Windows;

namespace evritra.mivenor.service.evrirex.vibeflash.ControlsController
{
    /// <summary>
    /// The Update plug-in's views by id; setting DisplayView shows that view and hides the others.
    /// An id it does not hold, such as none, leaves the views as they are.
    /// </summary>
    public class ManagerUIClass
    {
        private static readonly ManagerUIClass instance = new ManagerUIClass();
        private string displayView;

        public static ManagerUIClass Instance
        {
            get { return instance; }
        }

        public Dictionary<string, IViewBase> ViewsSource { get; } = new Dictionary<string, IViewBase>();

        public string DisplayView
        {
            get { return displayView; }
            set
            {
                if (value == null || !ViewsSource.ContainsKey(value))
                {
                    return;
                }
                displayView = value;
                foreach (KeyValuePair<string, IViewBase> view in ViewsSource)
                {
                    UIElement element = view.Value as UIElement;
                    if (element == null)
                    {
                        continue;
                    }
                    if (view.Key == value)
                    {
                        element.Visibility = Visibility.Visible;
                        view.Value.Active();
                    }
                    else
                    {
                        element.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
