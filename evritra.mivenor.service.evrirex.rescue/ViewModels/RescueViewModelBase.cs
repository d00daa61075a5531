using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    /// <summary>
    /// A view model of the rescue screens; as a list item it shows ItemText and carries Tag.
    /// </summary>
    public class RescueViewModelBase : ViewModelBase
    {
        private string _itemText;
        private object _tag;

        public string ItemText
        {
            get { return _itemText; }
            set
            {
                _itemText = value;
                OnPropertyChanged("ItemText");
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
    }
}
