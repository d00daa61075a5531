/*
 * Event data that carries the selected list item, or none when built with the parameterless
 * constructor; only this class can set SelectedItem.
 */
using System;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    public class ListBoxSelectedItemChangedEventArgs : EventArgs
    {
        #region Constructor

        public ListBoxSelectedItemChangedEventArgs()
        {
        }

        public ListBoxSelectedItemChangedEventArgs(ListBoxItemViewModel item)
        {
            SelectedItem = item;
        }
        #endregion

        #region Properties
        public ListBoxItemViewModel SelectedItem { get; private set; }
        #endregion
    }
}
