using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace evritra.themes.generic.ViewModels
{
    /// <summary>
    /// The two-part download button: its brushes, whether it is downloading, and its command.
    /// </summary>
    public class DownloadButtonViewModel : ViewModelBase
    {
        private Brush _topBackgroundBrush;
        private Brush _topMouseOverBackgroundBrush;
        private Brush _topDisabledBackgroundBrush;
        private Brush _bottomBackgroundBrush;
        private Brush _bottomMouseOverBackgroundBrush;
        private Brush _bottomDisabledBackgroundBrush;
        private bool _isDownloading;
        private bool _isEnabled = true;
        private Visibility _visibility = Visibility.Visible;
        private ICommand _clickCommand;

        public Brush TopBackgroundBrush
        {
            get { return _topBackgroundBrush; }
            set
            {
                _topBackgroundBrush = value;
                OnPropertyChanged("TopBackgroundBrush");
            }
        }

        public Brush TopMouseOverBackgroundBrush
        {
            get { return _topMouseOverBackgroundBrush; }
            set
            {
                _topMouseOverBackgroundBrush = value;
                OnPropertyChanged("TopMouseOverBackgroundBrush");
            }
        }

        public Brush TopDisabledBackgroundBrush
        {
            get { return _topDisabledBackgroundBrush; }
            set
            {
                _topDisabledBackgroundBrush = value;
                OnPropertyChanged("TopDisabledBackgroundBrush");
            }
        }

        public Brush BottomBackgroundBrush
        {
            get { return _bottomBackgroundBrush; }
            set
            {
                _bottomBackgroundBrush = value;
                OnPropertyChanged("BottomBackgroundBrush");
            }
        }

        public Brush BottomMouseOverBackgroundBrush
        {
            get { return _bottomMouseOverBackgroundBrush; }
            set
            {
                _bottomMouseOverBackgroundBrush = value;
                OnPropertyChanged("BottomMouseOverBackgroundBrush");
            }
        }

        public Brush BottomDisabledBackgroundBrush
        {
            get { return _bottomDisabledBackgroundBrush; }
            set
            {
                _bottomDisabledBackgroundBrush = value;
                OnPropertyChanged("BottomDisabledBackgroundBrush");
            }
        }

        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                _isDownloading = value;
                OnPropertyChanged("IsDownloading");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set
            {
                _clickCommand = value;
                OnPropertyChanged("ClickCommand");
            }
        }
    }
}
