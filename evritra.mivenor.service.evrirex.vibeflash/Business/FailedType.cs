/*
 * Failure categories for the update process, numbered from 0. The four APK download codes mirror
 * the four ROM download codes, offset by four, before the device-side failures.
 */
namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    public enum FailedType
    {
        ROMDownloadFailed = 0,
        ROMDownloadMD5CheckFailed = 1,
        ROMDownloadNotEnoughDiskSpace = 2,
        ROMDownloadNotFoundFile = 3,
        APKDownloadFailed = 4,
        APKDownloadMD5CheckFailed = 5,
        APKDownloadNotEnoughDiskSpace = 6,
        APKDownloadNotFoundFile = 7,
        FlashFailed = 8,
        TransferFailed = 9,
        DeviceNotEnoughSpace = 10,
        InstallAPKFailed = 11,
        RebootFailed = 12,
        Other = 13
    }
}
