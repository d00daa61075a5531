/*
 * Declares a list item view model that adds nothing beyond RescueViewModelBase.
 */
using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    public class ListBoxItemViewModel : RescueViewModelBase
    {        
    }
}
