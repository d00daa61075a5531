/*
 * Shared names for the device-info reader. These are the folder under the application base
 * directory that holds the helper APKs, the brand names that choose which APKs are tried, and the
 * APK file names.
 */
using System;

namespace evritra.mivenor.service.framework.devicelistener.UsbSdkListener.ApkDeviceReader
{
    public class Constants
    {
        // constant
        public static readonly int DEVICEINFOREADER_CURRENT_VERSION_CODE = 1;

        // atttributes
        public static readonly String RECOVERY_FOLDER = "DeviceInfoReader\\";

        public static readonly String BRAND_MOTOROLA_NAME = "MOTOROLA";
        public static readonly String BRAND_ZUK_NAME = "ZUK";
        public static readonly String BRAND_EVRITRA_NAME = "EVRITRA";

        /// <summary>
        /// Tried in this order for Evritra devices and for unknown brands.
        /// </summary>
        public static readonly String DEVICEINFO_READERRVD2_APK_FILE = "DeviceInfoReaderrvd2.apk";
        public static readonly String DEVICEINFO_READERRD_APK_FILE = "DeviceInfoReaderrd.apk";
        public static readonly String DEVICEINFO_READERODM_APK_FILE = "DeviceInfoReaderodm.apk";
        public static readonly String DEVICEINFO_READERTABLET_APK_FILE = "DeviceInfoReadertablet.apk";
        public static readonly String DEVICEINFO_READERKONGFU_APK_FILE = "DeviceInfoReaderrdkongfu.apk";

        /// <summary>
        /// Motorola and ZUK use the same file name, so the candidate list for an unknown brand
        /// contains this path twice.
        /// </summary>
        public static readonly String DEVICEINFO_READERMOTO_APK_FILE = "DeviceInfoReader.apk";
        public static readonly String DEVICEINFO_READERZUK_APK_FILE = "DeviceInfoReader.apk";
    }
}
