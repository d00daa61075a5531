/*
 * Reads storage sizes from an Android device over adb and returns them as a StorageInfo.
 * GetStorageInfo gets the device's $EXTERNAL_STORAGE value, then runs df on that path and on
 * /storage/sdcard1 through GetStorageInfoImpl. GetStorageInfoImpl picks the matching df line, and
 * RestoreFromFormatSize converts each size column to bytes using powers of 1024. When a path
 * yields no matching line, that group of sizes is set to zero.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

using evritra.mivenor.service.common.utilities;

namespace evritra.mivenor.service.framework.devicelistener.AdbAdptor
{
    public class Storage
    {
        /// <summary>
        /// Text df prints for a missing path. A line containing it ends the scan with no result.
        /// </summary>
        static readonly string NO_PATH = "No such file or directory";

        public static StorageInfo GetStorageInfo()
        {
            StorageInfo storageInfo = new StorageInfo();

            // The echoed value is used as the df target and, unchanged, as InternalStoragePath.
            string pathinternal = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "echo", "$EXTERNAL_STORAGE"), true);
            float total = 0;
            float used = 0;
            float free = 0;
            if (GetStorageInfoImpl(pathinternal, ref total, ref used, ref free))
            {
                storageInfo.InternalStorageTotal = total;
                storageInfo.InternalStorageUsed = used;
                storageInfo.InternalStorageFree = free;
            }
            else
            {
                storageInfo.InternalStorageTotal = 0;
                storageInfo.InternalStorageUsed = 0;
                storageInfo.InternalStorageFree = 0;
            }

            // The external card is always probed at this fixed path. The same path is reported as
            // ExternalStoragePath whether or not df found it.
            if (GetStorageInfoImpl("/storage/sdcard1", ref total, ref used, ref free))
            {
                storageInfo.ExternalStorageTotal = total;
                storageInfo.ExternalStorageUsed = used;
                storageInfo.ExternalStorageFree = free;
            }
            else
            {
                storageInfo.ExternalStorageTotal = 0;
                storageInfo.ExternalStorageUsed = 0;
                storageInfo.ExternalStorageFree = 0;
            }
            storageInfo.InternalStoragePath = pathinternal;
            storageInfo.ExternalStoragePath = "/storage/sdcard1";

            return storageInfo;
        }

        /// <summary>
        /// Splits a df size token into a number and a unit and returns bytes. Digits and '.' go to
        /// the number and every other character goes to the unit, so "1.5G" gives 1.5 and "g", and
        /// returns 1.5 × 1024³ = 1610612736.
        /// </summary>
        private static float RestoreFromFormatSize(string formatSize)
        {
            string sizestr = string.Empty;
            string unitstr = string.Empty;

            int i;
            int val;
            for (i = 0; i < formatSize.Length; i++)
            {
                val = (int)formatSize[i];
                if ((val >= 48 && val <= 57 || val == 46))
                {//0-9 and .
                    sizestr += (char)val;
                }
                else
                {
                    unitstr += (char)val;
                }
            }

            float size;
            try
            {
                // An empty or malformed number, such as a token with two dots, throws here and
                // makes the size 0.
                size = float.Parse(sizestr, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                size = 0;
            }
            unitstr = unitstr.ToLower();
            switch (unitstr)
            {
                case "b":
                    return size;
                case "k":
                case "kb":
                    return size * 1024;
                case "m":
                case "mb":
                    return size * 1024 * 1024;
                case "g":
                case "gb":
                    return size * 1024 * 1024 * 1024;
                // An unrecognized or missing unit, as in a plain "4096", returns the number
                // unchanged.
                default:
                    return size;
            }
        }

        /// <summary>
        /// Runs df on path and fills total, used and free from the first line that mentions path
        /// and does not contain "df", which skips an echoed command line. Columns 1 to 3 are read
        /// as size, used and free. A shorter line leaves the missing values untouched but still
        /// returns true. Returns false for a null or empty path, empty output, a "No such file"
        /// line, or no matching line.
        /// </summary>
        private static bool GetStorageInfoImpl(string path, ref float total, ref float used, ref float free)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string storageinfo = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "df", path), true);

                if (!string.IsNullOrEmpty(storageinfo))
                {
                    StringReader reader = new StringReader(storageinfo);
                    try
                    {
                        string infoline = string.Empty;

                        while (reader.Peek() != -1)
                        {
                            infoline = reader.ReadLine();

                            if (infoline.Contains(NO_PATH))
                            {
                                break;
                            }

                            if (infoline.Contains(path) && !infoline.Contains("df"))
                            {
                                // Removing empty entries absorbs df's column padding, so
                                // "/storage/sdcard1 29.7G 3.1G 26.6G 4096" yields total 29.7G,
                                // used 3.1G, free 26.6G.
                                string[] infoitems = infoline.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                if (infoitems.Length > 1)
                                {
                                    total = RestoreFromFormatSize(infoitems[1]);
                                }
                                if (infoitems.Length > 2)
                                {
                                    used = RestoreFromFormatSize(infoitems[2]);
                                }

                                if (infoitems.Length > 3)
                                {
                                    free = RestoreFromFormatSize(infoitems[3]);
                                }

                                return true;
                            }
                        }
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Dispose();
                        }
                    }
                }
            }

            return false;
        }
    }
}
