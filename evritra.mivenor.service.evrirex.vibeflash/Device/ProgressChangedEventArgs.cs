/*
 * Event data carrying one untyped progress value, set once at construction.
 */
using System;

namespace evritra.mivenor.service.evrirex.vibeflash.Device
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(object data)
        {
            Data = data;
        }

        public object Data { get; private set; }
    }
}
