using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.phoneManager.ViewModels
{
    /// <summary>
    /// The view model of the progress control.
    /// </summary>
    public class ProgressControlViewModel : ViewModelBase
    {
        public static ProgressControlViewModel SingleInstance { get; } = new ProgressControlViewModel();
    }
}
