namespace evritra.mivenor.service.framework.services.Device
{
    /// <summary>
    /// How the program reaches the phone.
    /// </summary>
    public enum ConnectionSourceFlag
    {
        ADB_Client
    }
}
