using System;
using System.Windows.Input;
using System.Windows.Media;
using evritra.themes.generic.Command;

namespace evritra.themes.generic.ViewModels
{
    /// <summary>
    /// A message with one button. IsOKResult stays true until the window is cancelled.
    /// </summary>
    public class OKViewModel : ViewModelBase
    {
        private string _title;
        private ImageSource _titleIconImageSource;
        private double _titleFontSize = 16;
        private Brush _titleForeground;
        private string _content;
        private ImageSource _contentIconImageSource;
        private double _contentFontSize = 14;
        private Brush _contentForeground;
        private string _oKButtonText;
        private bool _isOKResult = true;

        public OKViewModel()
        {
            OKCommand = new RelayCommand(() => Close(true));
        }

        /// <summary>
        /// Asks the window that shows this view model to close.
        /// </summary>
        public event EventHandler RequestClose;

        public ICommand OKCommand { get; private set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public ImageSource TitleIconImageSource
        {
            get { return _titleIconImageSource; }
            set
            {
                _titleIconImageSource = value;
                OnPropertyChanged("TitleIconImageSource");
            }
        }

        public double TitleFontSize
        {
            get { return _titleFontSize; }
            set
            {
                _titleFontSize = value;
                OnPropertyChanged("TitleFontSize");
            }
        }

        public Brush TitleForeground
        {
            get { return _titleForeground; }
            set
            {
                _titleForeground = value;
                OnPropertyChanged("TitleForeground");
            }
        }

        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        public ImageSource ContentIconImageSource
        {
            get { return _contentIconImageSource; }
            set
            {
                _contentIconImageSource = value;
                OnPropertyChanged("ContentIconImageSource");
            }
        }

        public double ContentFontSize
        {
            get { return _contentFontSize; }
            set
            {
                _contentFontSize = value;
                OnPropertyChanged("ContentFontSize");
            }
        }

        public Brush ContentForeground
        {
            get { return _contentForeground; }
            set
            {
                _contentForeground = value;
                OnPropertyChanged("ContentForeground");
            }
        }

        public string OKButtonText
        {
            get { return _oKButtonText; }
            set
            {
                _oKButtonText = value;
                OnPropertyChanged("OKButtonText");
            }
        }

        public bool IsOKResult
        {
            get { return _isOKResult; }
            set
            {
                _isOKResult = value;
                OnPropertyChanged("IsOKResult");
            }
        }

        public static OKViewModel DefaultValues()
        {
            return Defaults(new OKViewModel());
        }

        protected static T Defaults<T>(T viewModel) where T : OKViewModel
        {
            viewModel.Title = "Information";
            viewModel.OKButtonText = "OK";
            viewModel.TitleForeground = new SolidColorBrush(Color.FromRgb(51, 51, 51));
            viewModel.ContentForeground = new SolidColorBrush(Color.FromRgb(102, 102, 102));
            return viewModel;
        }

        protected void Close(bool isOK)
        {
            IsOKResult = isOK;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
