/*
 * Groups shared definitions: two fixed view identifier strings and enums for connection state,
 * device kind and operation kind.
 */
namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    /// <summary>
    /// Definition of enumeration
    /// </summary>
    public class TypeEnum
    {
        /// <summary>
        /// Declared as const strings, so they can be used in switch cases and attribute arguments.
        /// </summary>
        public struct OTAViewIDDefine
        {
            public const string DeviceConnect = "553E87B6-A496-45D7-B878-170918C9565A";
            public const string DeviceNewVersion = "E1546CE7-4F79-4ACA-BAF4-FC34137A442E";
        }

        /// <summary>
        /// Connect Status
        /// </summary>
        public enum ConnectStatus
        {
            /// <summary>
            /// No explicit values, so numbering runs from 0: Unknown is 0, Connected is 3 and
            /// ConnectedFailed is 4.
            /// </summary>
            Unknown,
            WaitForConnect,
            Connecting,
            Connected,
            ConnectedFailed,
        }
        /// <summary>
        /// Device update type
        /// </summary>
        public enum DeviceUpdated_DeviceType
        {
            /// <summary>
            /// Explicit values starting at 0; Other is the last code here and in
            /// DeviceUpdate_OperateType.
            /// </summary>
            AndroidDevice = 0,
            PadDevice = 1,
            Other = 2
        }
        /// <summary>
        /// Device operate type
        /// </summary>
        public enum DeviceUpdate_OperateType
        {
            DownloadOperate = 0,
            TransmitOperate = 1,
            UpdateOperate = 2,
            Other = 3
        }
    }
}
