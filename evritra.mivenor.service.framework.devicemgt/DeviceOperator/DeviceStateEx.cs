namespace evritra.mivenor.service.framework.devicemgt.DeviceOperator
{
    public enum DeviceStateEx
    {
        Offline,
        Online,
        Unauthorized,
        /// <summary>
        /// Seen on the USB bus but not in adb: USB debugging is off.
        /// </summary>
        UsbDebugSwitchClosed
    }
}
