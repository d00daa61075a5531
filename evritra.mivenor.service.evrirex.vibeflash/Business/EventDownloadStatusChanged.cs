/*
 * Callback signature that receives one AbstractDownloadInfo when a download's status changes.
 */
using evritra.mivenor.service.framework.download.DownloadUnity;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    public delegate void EventDownloadStatusChanged(AbstractDownloadInfo downloadinfo);
}
