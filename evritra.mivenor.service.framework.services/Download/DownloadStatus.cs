namespace evritra.mivenor.service.framework.services.Download
{
    /// <summary>
    /// The states of a download. The download service reports Started, then Finished,
    /// AlreadyFinished, Failed, UnzipFailed or Cancelled.
    /// </summary>
    public enum DownloadStatus
    {
        Idle,
        Started,
        Downloading,
        Paused,
        Cancelled,
        Finished,
        AlreadyFinished,
        Failed,
        UnzipFailed,
        Complete,
        Completed,
        Verifying,
        VerifyCompleted,
        VerifyFailed,
        VerifyFailedWithRepeat,
        VerifyFailedWithInComplete,
        VerifyFailedWithFileDeleted,
        SpaceLack,
        MissingURL,
        RequestFailed,
        IncompleteFile,
        DownLoadFailed,
        NoTaskFound,
        DownloadSucessFailToMove,
        NetSpeedSlow,
        NetConnecting
    }
}
