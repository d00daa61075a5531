namespace evritra.mivenor.service.framework.services.Device
{
    /// <summary>
    /// The phone the program works on. One instance follows the phone across its reboots between
    /// adb and fastboot, so ID is the serial both tools are given.
    /// </summary>
    public class Device
    {
        private static readonly Device instance = new Device();

        public Device()
        {
            CurrentStatus = DeviceStatus.WM_DEVICE_OFFLINE;
        }

        public static Device Instance
        {
            get { return instance; }
        }

        public string ID { get; set; }

        /// <summary>
        /// The serial of a phone that reconnected under another ID.
        /// </summary>
        public string ChangeID { get; set; }

        /// <summary>
        /// True while a recipe runs on the phone.
        /// </summary>
        public bool IsLockedForBusiness { get; set; }

        public ConnectionSourceFlag ConnectSource { get; set; }

        public DeviceStatus CurrentStatus { get; set; }

        /// <summary>
        /// The phone as read on adb; null while it is not online there.
        /// </summary>
        public IAndroidDevice AndroidDevice { get; set; }
    }
}
