using System.Collections.Generic;
using System.Linq;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// What an update needs: the phone as the update service knows it, the ROM and the phone
    /// apps that install it.
    /// </summary>
    public class FlashConfig
    {
        public FlashDeviceInfo DeviceInfo { get; set; }

        public FlashRomInfo RomInfo { get; set; }

        /// <summary>
        /// Null when the update service names no app.
        /// </summary>
        public List<FlashAPKInfo> APKsInfo { get; set; }

        public override string ToString()
        {
            return string.Format("[Device:{0}][Rom:{1}][APKs:{2}]", DeviceInfo, RomInfo,
                APKsInfo == null ? string.Empty : string.Join(",", APKsInfo.Select(a => a.ToString())));
        }
    }

    public class FlashDeviceInfo
    {
        public Device.DeviceInfo RawDeviceInfo { get; set; }

        public string ModelName { get; set; }

        public string HWCode { get; set; }

        public string Operator { get; set; }

        /// <summary>
        /// The folder on the phone that the ROM is pushed to.
        /// </summary>
        public string PushRomPath { get; set; }

        public bool IsInternalPath { get; set; }

        public bool PushPathType { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", ModelName, HWCode, Operator, PushRomPath);
        }
    }

    /// <summary>
    /// A file of the update: where it is served and how it is checked.
    /// </summary>
    public class FlashRomInfo
    {
        public string ServerName { get; set; }

        public string DownloadURL { get; set; }

        public string MD5 { get; set; }

        public long FileSize { get; set; }

        public string LocalFullName { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", ServerName, DownloadURL, MD5, FileSize);
        }
    }

    public class FlashAPKInfo : FlashRomInfo
    {
        public bool IsRequestSystemPermission { get; set; }
    }
}
