/*
 * Holds a download percent and a speed text, and formats both as one labelled string.
 */
namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class DownloadPercentInfo
    {
        public double DownloadPercent { get; set; }
        /// <summary>
        /// The speed is kept as ready-made text, so ToString prints it unchanged.
        /// </summary>
        public string DownloadSpeed { get; set; }

        public override string ToString()
        {
            // Indexes 2 and 3 are fixed text, giving "Download percent:<percent>,Download
            // speed:<speed>".
            return string.Format("{2}:{0},{3}:{1}", DownloadPercent, DownloadSpeed, "Download percent", "Download speed");
        }
    }
}
