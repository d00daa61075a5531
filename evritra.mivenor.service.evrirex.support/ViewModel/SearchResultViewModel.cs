using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.support.ViewModel
{
    /// <summary>
    /// The view model of the search result view, which shows nothing of it yet.
    /// </summary>
    public class SearchResultViewModel : ViewModelBase
    {
    }
}
