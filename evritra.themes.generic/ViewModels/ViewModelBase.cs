using System.ComponentModel;

namespace evritra.themes.generic.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Loads what the view shows; a view model that loads nothing leaves it empty.
        /// </summary>
        public virtual void LoadData()
        {
        }
    }
}
