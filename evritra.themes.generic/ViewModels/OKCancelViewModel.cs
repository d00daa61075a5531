using System.Windows.Input;
using System.Windows.Media;
using evritra.themes.generic.Command;

namespace evritra.themes.generic.ViewModels
{
    /// <summary>
    /// A question with an OK and a cancel button; cancelling sets IsOKResult false.
    /// </summary>
    public class OKCancelViewModel : OKViewModel
    {
        private string _cancelButtonText;
        private Brush _cancelButtonBackground;
        private Brush _cancelButtonMouseOverBackground;
        private Brush _cancelButtonForeground;
        private double _cancelButtonTextFontSize = 14;

        public OKCancelViewModel()
        {
            CancelCommand = new RelayCommand(() => Close(false));
        }

        public ICommand CancelCommand { get; private set; }

        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            set
            {
                _cancelButtonText = value;
                OnPropertyChanged("CancelButtonText");
            }
        }

        public Brush CancelButtonBackground
        {
            get { return _cancelButtonBackground; }
            set
            {
                _cancelButtonBackground = value;
                OnPropertyChanged("CancelButtonBackground");
            }
        }

        public Brush CancelButtonMouseOverBackground
        {
            get { return _cancelButtonMouseOverBackground; }
            set
            {
                _cancelButtonMouseOverBackground = value;
                OnPropertyChanged("CancelButtonMouseOverBackground");
            }
        }

        public Brush CancelButtonForeground
        {
            get { return _cancelButtonForeground; }
            set
            {
                _cancelButtonForeground = value;
                OnPropertyChanged("CancelButtonForeground");
            }
        }

        public double CancelButtonTextFontSize
        {
            get { return _cancelButtonTextFontSize; }
            set
            {
                _cancelButtonTextFontSize = value;
                OnPropertyChanged("CancelButtonTextFontSize");
            }
        }

        public new static OKCancelViewModel DefaultValues()
        {
            OKCancelViewModel viewModel = Defaults(new OKCancelViewModel());
            viewModel.CancelButtonText = "Cancel";
            return viewModel;
        }
    }
}
