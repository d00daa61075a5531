/*
 * Answers every phone property from a string dictionary handed in by Initialize. Absent or null
 * keys read as empty text, and unparsable numbers read as zero. ModelName puts "UnKnown" in place
 * of an empty model. HWCode takes the part number from the first of three keys whose first word
 * has an accepted length. It then cuts two characters at a position set by that length and, for
 * 25, the model.
 */
using System;
using System.Collections.Generic;

namespace evritra.mivenor.service.framework.services.Device
{
    /// <summary>
    /// A phone on adb, read from the properties of an AdbDevice snapshot.
    /// </summary>
    public class AndroidDevice : IAndroidDevice
    {
        /// <summary>
        /// Empty until Initialize, so every property reads as empty or zero before then.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        public void Initialize(ref Dictionary<string, string> snapshot)
        {
            // The dictionary is shared, not copied, so later changes to the caller's dictionary
            // show through these properties.
            properties = snapshot;
        }

        public string Brand
        {
            get { return Get("brand"); }
        }

        public string ModelName
        {
            get
            {
                string model = Get("model");
                return string.IsNullOrEmpty(model) ? "UnKnown" : model;
            }
        }

        public string OtaModel
        {
            get { return Get("ota.model"); }
        }

        public string RoHardWare
        {
            get { return Get("ro.hardware"); }
        }

        public string RomVersion
        {
            get { return Get("incremental"); }
        }

        public string CustomerVersion
        {
            get { return Get("customer.version"); }
        }

        public string Operator
        {
            get { return Get("phone.type"); }
        }

        public string MobileSN
        {
            get { return Get("serialno"); }
        }

        public string IMEI
        {
            get { return Get("device.id"); }
        }

        public string IMEI2
        {
            get { return Get("device.imei2"); }
        }

        /// <summary>
        /// Taken from the first PN of 18, 23 or 25 characters: at 3 in 18, at 14 in 23 and at 23
        /// in 25 (at 14 for the A2020a40).
        /// </summary>
        public string HWCode
        {
            get
            {
                string pn = PN;
                // For a PN of 18 characters, Substring(3, 2) takes the fourth and fifth
                // characters; an empty PN, of length 0, gives empty.
                switch (pn.Length)
                {
                    case 18:
                        return pn.Substring(3, 2).Trim();
                    case 23:
                        return pn.Substring(14, 2).Trim();
                    case 25:
                        // Spaces are removed before the compare, so "Evritra A2020a40" also
                        // matches; case is ignored under the current culture.
                        return (ModelName.Replace(" ", "").Equals("EvritraA2020a40", StringComparison.CurrentCultureIgnoreCase) ? pn.Substring(14, 2) : pn.Substring(23, 2)).Trim();
                    default:
                        return string.Empty;
                }
            }
        }

        public long TotalInternalStorage
        {
            get { return GetLong("TotalInternalStorage"); }
        }

        public long UsedInternalStorage
        {
            get { return GetLong("UsedInternalStorage"); }
        }

        public long FreeInternalStorage
        {
            get { return GetLong("FreeInternalStorage"); }
        }

        public long TotalExternalStorage
        {
            get { return GetLong("TotalExternalStorage"); }
        }

        public long FreeExternalStorage
        {
            get { return GetLong("FreeExternalStorage"); }
        }

        private string PN
        {
            get
            {
                // Keys are tried in this order; a value whose first word has another length falls
                // through to the next key.
                foreach (string key in new string[] { "serial", "sn1", "psnno" })
                {
                    string pn = Get(key);
                    if (!string.IsNullOrEmpty(pn))
                    {
                        // Only the first space-separated word counts: "P123 extra" gives "P123".
                        pn = pn.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[0];
                        if (pn.Length == 18 || pn.Length == 23 || pn.Length == 25)
                        {
                            return pn.Trim();
                        }
                    }
                }
                return string.Empty;
            }
        }

        private string Get(string key)
        {
            string value;
            return properties.TryGetValue(key, out value) && value != null ? value : string.Empty;
        }

        private long GetLong(string key)
        {
            long value;
            // A failed parse leaves the out value at zero, so a missing value or one like "12 GB"
            // reads as 0.
            long.TryParse(Get(key), out value);
            return value;
        }
    }
}
