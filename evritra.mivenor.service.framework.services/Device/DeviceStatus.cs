namespace evritra.mivenor.service.framework.services.Device
{
    /// <summary>
    /// Every state that the device watchers, the device manager and the plug-ins report.
    /// </summary>
    public enum DeviceStatus
    {
        DEVICE_ONLINE,
        DEVICE_OFFLINE,
        TRY_CONNECT_PHONE,
        RESTART_ADB_SERVER,
        DRIVER_DOWNLOADING,
        DRIVER_DOWNLOAD_PROGRESS,
        DRIVER_INSTALLING_FAIL,
        WM_DEVICE_ONLINE,
        WM_DEVICE_OFFLINE,
        WM_DEVICE_UPDATE_MODE_ADB_CONNECT,
        WM_DEVICE_UPDATE_MODE_ADB_OFFLINE,
        WM_DEVICE_UPDATE_MODE_FBOOT_CONNECT,
        WM_DEVICE_UPDATE_MODE_FBOOT_OFFLINE,
        WM_DEVICE_UPDATE_MODE_FBOOT_DAMAGED,
        WM_DEVICE_UPDATE_MODE_EDL_CONNECT,
        WM_DEVICE_UPDATE_MODE_EDL_OFFLINE
    }
}
