/*
 * Describes one APK download as a property bag over AbstractDownloadInfo. Every member is a plain
 * auto-property except the save path, which defaults to a downloads folder under the application's
 * base directory until a caller sets it.
 */
using System;
using System.IO;
using evritra.mivenor.service.framework.download.DownloadUnity;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class DownloadAPKInfo : AbstractDownloadInfo
    {
        /// <summary>
        /// Path.Combine only builds the path string; nothing here creates the folder.
        /// </summary>
        private string m_saveLocalPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "downloads");

        public override string downloadFileName { get; set; }

        public override long downloadFileSize { get; set; }

        public override int downloadLevel { get; set; }

        public override string downloadMD5 { get; set; }

        public override string downloadUrl { get; set; }

        public override string saveLocalPath
        {
            get
            {
                return m_saveLocalPath;
            }
            set
            {
                m_saveLocalPath = value;
            }
        }
    }
}
