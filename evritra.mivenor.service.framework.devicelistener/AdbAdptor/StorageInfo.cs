/*
 * Holds what Storage.GetStorageInfo reports: total, used and free space in bytes for internal and
 * external storage, plus the device path each set was read from. The sizes are 0 when df gave no
 * matching line for that path.
 */
using System.Xml.Serialization;

using evritra.mivenor.service.common.utilities;

namespace evritra.mivenor.service.framework.devicelistener.AdbAdptor
{
    public class StorageInfo
    {
        public float InternalStorageTotal
        {
            get;
            set;
        }
        public float InternalStorageUsed
        {
            get;
            set;
        }
        public float InternalStorageFree
        {
            get;
            set;
        }
        public float ExternalStorageTotal
        {
            get;
            set;
        }
        public float ExternalStorageUsed
        {
            get;
            set;
        }
        public float ExternalStorageFree
        {
            get;
            set;
        }
        public string InternalStoragePath
        {
            get;
            set;
        }
        public string ExternalStoragePath
        {
            get;
            set;
        }
    }
}
