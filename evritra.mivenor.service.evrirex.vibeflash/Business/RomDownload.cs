/*
 * Thin wrapper that forwards start, stop and delete requests for a RomInfo to one lazily created
 * GeneralDownloadController. The controller is built on first access to downloadController. At
 * that moment its DownloadStatusChanged callback is pointed at this class's DownloadStatusChanged
 * method.
 */
using evritra.mivenor.service.framework.download;
using evritra.mivenor.service.framework.download.DownloadControllerImpl;
using evritra.mivenor.service.framework.download.DownloadUnity;
using evritra.mivenor.service.evrirex.vibeflash.Device;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    public class RomDownload
    {
        private GeneralDownloadController m_downloadController;
        public GeneralDownloadController downloadController
        {
            get
            {
                // Every later access reuses the same controller, so the callback is wired only
                // once.
                if (m_downloadController == null)
                {
                    m_downloadController = new GeneralDownloadController();
                    m_downloadController.DownloadStatusChanged = DownloadStatusChanged;
                }
                return m_downloadController;
            }
        }

        public void Start(RomInfo info)
        {
            downloadController.Start(info);
        }
        public void Stop(RomInfo info)
        {
            downloadController.Stop(info);
        }
        public void Delete(RomInfo info)
        {
            downloadController.Delete(info);
        }

        public void DownloadStatusChanged(AbstractDownloadInfo info)
        {
        }
    }
}
