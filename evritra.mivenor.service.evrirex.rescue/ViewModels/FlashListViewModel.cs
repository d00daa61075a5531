using evritra.themes.generic.Command;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    /// <summary>
    /// The viewmodel for flash list view.
    /// </summary>
    public class FlashListViewModel : RescueViewModelBase
    {
        #region Commands
        public ReplayCommand GoUpdateCommand { get; set; }
        public ReplayCommand GoRescueCommand { get; set; }
        #endregion

        #region Construct
        /// <summary>
        ///Constructor
        /// </summary>
        public FlashListViewModel()
        {
            GoUpdateCommand = new ReplayCommand(GoUpdateCommandHandler);
            GoRescueCommand = new ReplayCommand(GoRescueCommandHandler);
        }
        #endregion

        #region Methods
        private void GoUpdateCommandHandler(object parameter) { }

        private void GoRescueCommandHandler(object parameter) { }
        #endregion
    }
}
