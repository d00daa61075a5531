using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.phoneManager.ViewModels
{
    /// <summary>
    /// The view model of the progress window.
    /// </summary>
    public class ProgressWindowViewModel : ViewModelBase
    {
        public static ProgressWindowViewModel Instance { get; } = new ProgressWindowViewModel();
    }
}
