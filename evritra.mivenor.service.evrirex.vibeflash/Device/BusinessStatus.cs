using System;

namespace evritra.mivenor.service.evrirex.vibeflash.Device
{
    /// <summary>
    /// Work status definition
    /// </summary>
    public enum BusinessStatus
    {
        /// <summary>
        /// Values run 0 to 15 without gaps. Because INSTALL_APK_FAILED is 0, an unset status reads
        /// as an APK install failure.
        /// </summary>
        INSTALL_APK_FAILED = 0,
        INSTALL_APK_SUCCESS = 1,
        /// <summary>
        /// Initialize device information successfully
        /// </summary>
        INITIALIZE_DEVICE_SUCCESS = 2,
        /// <summary>
        /// Check device version information
        /// </summary>
        CHECK_DEVICE_UPDATE = 3,
        /// <summary>
        /// Version has not been updated
        /// </summary>
        HAVE_NOT_UPDATE = 4,
        /// <summary>
        /// Have version update
        /// </summary>
        HAVE_UPDATE = 5,
        /// <summary>
        /// Start transferring firmware packages
        /// </summary>
        ROM_TRANSFER_START = 6,
        /// <summary>
        /// Finish transferring firmware package
        /// </summary>
        ROM_TRANSFER_FINISHED = 7,
        /// <summary>
        /// Failed to transfer firmware package
        /// </summary>
        ROM_TRANSFER_FAILED = 8,
        /// <summary>
        /// Ready go to update
        /// </summary>
        READY_FOR_UPDATE = 9,
        /// <summary>
        /// Start updating
        /// </summary>
        PHONE_UPDATE_BEGIN = 10,
        /// <summary>
        /// Update successfully
        /// </summary>
        PHONE_UPDATE_SUCCESS = 11,
        /// <summary>
        /// Update failed
        /// </summary>
        PHONE_UPDATE_FAILED = 12,
        /// <summary>
        /// Storage, space and exception states come after the update outcomes, so the earlier
        /// numbers stay fixed.
        /// </summary>
        INITIALIZE_DEVICE_STORAGE_INFO_FAILED = 13,
        DEVICE_NOT_ENOUGH_SPACE = 14,
        EXECUTE_EXCEPTION = 15
    }

}
