/*
 * Exposes two relay commands for the flash list view, created once in the constructor and each
 * wired to its own private handler method.
 */
using evritra.themes.generic.Command;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    /// <summary>
    /// The viewmodel for flash list view.
    /// </summary>
    public class FlashListViewModel : RescueViewModelBase
    {
        #region Commands
        public RelayCommand GoUpdateCommand { get; set; }
        public RelayCommand GoRescueCommand { get; set; }
        #endregion

        #region Construct
        /// <summary>
        ///Constructor
        /// </summary>
        public FlashListViewModel()
        {
            // Each command passes its command parameter object straight to the matching handler
            // below, so the view can invoke them by binding alone.
            GoUpdateCommand = new RelayCommand(GoUpdateCommandHandler);
            GoRescueCommand = new RelayCommand(GoRescueCommandHandler);
        }
        #endregion

        #region Methods
        private void GoUpdateCommandHandler(object parameter) { }

        private void GoRescueCommandHandler(object parameter) { }
        #endregion
    }
}
