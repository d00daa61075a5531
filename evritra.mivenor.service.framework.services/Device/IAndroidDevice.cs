namespace evritra.mivenor.service.framework.services.Device
{
    /// <summary>
    /// What the program knows of a connected Android phone.
    /// </summary>
    public interface IAndroidDevice
    {
        string Brand { get; }

        string ModelName { get; }

        /// <summary>
        /// The model the update service knows the phone by; empty when it reports none.
        /// </summary>
        string OtaModel { get; }

        /// <summary>
        /// The hardware code within the phone's PN.
        /// </summary>
        string HWCode { get; }

        string RoHardWare { get; }

        string RomVersion { get; }

        string CustomerVersion { get; }

        string Operator { get; }

        long TotalInternalStorage { get; }

        long UsedInternalStorage { get; }

        long FreeInternalStorage { get; }

        long TotalExternalStorage { get; }

        long FreeExternalStorage { get; }
    }
}
