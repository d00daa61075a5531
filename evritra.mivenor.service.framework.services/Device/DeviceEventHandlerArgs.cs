/*
 * Carries the shared device with its status before and after a change; FireDeviceStatusChanged
 * sends both statuses equal.
 */
using System;

namespace evritra.mivenor.service.framework.services.Device
{
    public class DeviceEventHandlerArgs : EventArgs
    {
        public DeviceEventHandlerArgs(Device device, DeviceStatus previousStatus, DeviceStatus currentStatus)
        {
            // The device is the singleton, so its fields may change after this is built, while the
            // two statuses stay fixed.
            CurrentDevice = device;
            PreviousStatus = previousStatus;
            CurrentStatus = currentStatus;
        }

        public Device CurrentDevice { get; private set; }

        public DeviceStatus PreviousStatus { get; private set; }

        public DeviceStatus CurrentStatus { get; private set; }
    }
}
