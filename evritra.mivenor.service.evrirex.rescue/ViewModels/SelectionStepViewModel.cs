/*
 * Declares a selection step view model that adds nothing to RescueStepViewModel.
 */
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;
using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    public class SelectionStepViewModel : RescueStepViewModel
    {
    }
}
