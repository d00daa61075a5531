/*
 * Holds what a button's view binds to. Each setter stores its value and then calls
 * OnPropertyChanged with the property's name, so bound parts of the view read it again. The value
 * is stored first, so a listener that reads the property sees the new value.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace evritra.themes.generic.ViewModels
{
    /// <summary>
    /// A button of a view: its look, its text and its command.
    /// </summary>
    public class ButtonViewModel : ViewModelBase
    {
        private Brush _background;
        private Brush _mouseOverBackground;
        private Brush _disabledBackground;
        private Brush _foreground;
        private Brush _mouseOverForeground;
        /// <summary>
        /// Text starts at size 12 until the view model sets another size.
        /// </summary>
        private double _fontSize = 12;
        private object _content;
        private object _tag;
        /// <summary>
        /// Buttons start enabled, so a new view model needs no setting for its button to be usable.
        /// </summary>
        private bool _isEnabled = true;
        /// <summary>
        /// Null until set; a button bound to a null command does nothing when clicked.
        /// </summary>
        private ICommand _clickCommand;

        public Brush Background
        {
            get { return _background; }
            set
            {
                _background = value;
                // The name passed must match the property's name exactly, or bindings to
                // Background never see the change. Setting an equal value still raises the notice.
                OnPropertyChanged("Background");
            }
        }

        public Brush MouseOverBackground
        {
            get { return _mouseOverBackground; }
            set
            {
                _mouseOverBackground = value;
                OnPropertyChanged("MouseOverBackground");
            }
        }

        public Brush DisabledBackground
        {
            get { return _disabledBackground; }
            set
            {
                _disabledBackground = value;
                OnPropertyChanged("DisabledBackground");
            }
        }

        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;
                OnPropertyChanged("Foreground");
            }
        }

        public Brush MouseOverForeground
        {
            get { return _mouseOverForeground; }
            set
            {
                _mouseOverForeground = value;
                OnPropertyChanged("MouseOverForeground");
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        public object Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        public object Tag
        {
            get { return _tag; }
            set
            {
                _tag = value;
                OnPropertyChanged("Tag");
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

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set
            {
                // Replacing the command notifies the view, so the button switches to the new
                // command without the view model being rebuilt.
                _clickCommand = value;
                OnPropertyChanged("ClickCommand");
            }
        }
    }
}
