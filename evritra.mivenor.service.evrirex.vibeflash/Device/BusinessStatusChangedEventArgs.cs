/*
 * Event data that pairs a phone's DeviceInfo with a BusinessStatus. Both are set once in the
 * constructor and are read-only outside it.
 */
using System;

namespace evritra.mivenor.service.evrirex.vibeflash.Device
{
    public class BusinessStatusChangedEventArgs : EventArgs
    {
        public BusinessStatusChangedEventArgs(DeviceInfo device, BusinessStatus status)
        {
            Device = device;
            Status = status;
        }

        public DeviceInfo Device { get; private set; }

        public BusinessStatus Status { get; private set; }
    }
}
