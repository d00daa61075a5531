/*
 * Keeps process-wide constants for the update flow: device-side receiver, intent and file paths,
 * host-side package paths and a reader package name. The first group is static but not readonly,
 * so other code can reassign those values at run time. The last three fields are readonly.
 */
using System;
using System.IO;
namespace evritra.mivenor.service.evrirex.vibeflash.common
{
    public class Content
    {
        public static string receiver_name = "com.evritra.onekeyupdate/.OnekeyUpdateBroadcastReceiver";
        public static string exchange_file_name = "/sdcard/.evritra-update.ini";
        public static string intent_check_online_update_support = "com.evritra.onekeyupdate.action.CHECK_ONLINE_UPDATE_SUPPORT";
        /// <summary>
        /// This number is kept apart from ota_update_result_files, which has two entries; nothing
        /// links them, so changing one does not change the other.
        /// </summary>
        public static int ota_update_result_path_count = 2;
        public static string[] ota_update_result_files = new string[]
        {
            "/sdcard/ota/updateResult",
            "/data/ota/updateResult"
        };

        /// <summary>
        /// Each name is combined with the application base directory when the type is first
        /// initialized, so these full paths stay fixed for the process.
        /// </summary>
        public static string[] signed_apk = new string[]
        {
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OnekeyUpdate_signed_rdv2.apk"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OnekeyUpdate_signed_rd.apk"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OnekeyUpdate_signed_odm.apk"),
        };

        public static readonly int DEVICEINFOREADER_CURRENT_VERSION_CODE = 1;
        public static readonly string RECOVERY_FOLDER = "Recovery\\";
        public static readonly string DEVICEINFOREADER_APK_FILE = "DeviceInfoReader.apk";
    }
}
