/*
 * Holds the view the Rescue plug-in's screen shows. The constructor sets it to an UpdateMainView
 * bound to a new UpdateMainViewModel. RescueDataContext reads that view model back from whatever
 * view is current.
 */
using System.Windows;
using evritra.mivenor.service.evrirex.rescue.Controls;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    public class MainViewModel : RescueViewModelBase
    {
        #region Fileds
        private FrameworkElement _currentView;
        #endregion

        #region Properties
        public FrameworkElement CurrentView
        {
            get { return _currentView; }
            set
            {
                // The change is raised on every set, even when the same view is set again.
                _currentView = value;
                this.OnPropertyChanged("CurrentView");
            }
        }
        #endregion

        #region Contructor
        public MainViewModel()
        {
            CurrentView = new UpdateMainView() { DataContext = new UpdateMainViewModel() };
        }
        #endregion

        #region View Model Methods
        public UpdateMainViewModel RescueDataContext
        {
            get
            {
                // Null when CurrentView is null or its DataContext is not an UpdateMainViewModel.
                return CurrentView?.DataContext as UpdateMainViewModel;
            }
        }
        #endregion
    }
}
