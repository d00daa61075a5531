namespace evritra.mivenor.service.common.log
{
    /// <summary>
    /// LogHelper takes its level as a string, not this enum.
    /// </summary>
    public enum LogLevel
    {
        NORMAL,
        INFO,
        High,
        ERROR
    }
}
