/*
 * Holds a device's loaded property set and turns it into typed Android device facts such as
 * version, brand, identifiers and storage figures. Load appends what PropInfoLoader returns to one
 * PropInfo, and every getter reads through that object. Many getters look up their key on each
 * call. Several others keep the first non-empty or non-zero result in a backing field, so a later
 * Load does not change a value that has already been cached. PN is picked from candidate keys by
 * length, and HWCode cuts two characters out of that cached PN, so both depend on the same
 * properties.
 */
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.framework.socket;
using System;

namespace evritra.mivenor.service.framework.devicemgt.DeviceInfo
{
    /// <summary>
    /// One object serves as both the loader and the device-info source, so the instance that is
    /// loaded is the same one callers later read.
    /// </summary>
    public class WifiAndroidDevice : IAndroidDevice, ILoadDeviceData
    {
        public WifiAndroidDevice()
        {
            // Nothing is loaded here; getters only see device data once Load has added properties
            // to this instance.
            _PropInfo = new PropInfo();
        }

        /// <summary>
        /// Properties are appended, so calling Load twice keeps duplicate entries; the cached
        /// fields below are not reset.
        /// </summary>
        public void Load()
        {
            // A null result from the loader leaves the existing properties as they are, and no
            // exception is raised.
            var pros = new PropInfoLoader().Load();
            if (pros != null)
            {
                _PropInfo.Props.AddRange(pros.Props);
            }
        }

        /// <summary>
        /// This is the single source for every getter and for GetPropertyValue, and it is assigned
        /// only in the constructor.
        /// </summary>
        private PropInfo _PropInfo;
        public string AndroidVersion
        {
            get
            {
                return _PropInfo.GetProp("ro.build.version.release");
            }
        }

        public string Brand
        {
            get
            {
                return _PropInfo.GetProp("ro.product.brand");
            }
        }

        public string Carrier
        {
            get
            {
                return _PropInfo.GetProp("ro.carrier");
            }
        }

        public string CountryCode
        {
            get
            {
                // Country comes from the first of three sources that is non-empty, and the carrier
                // is used only when it is not "unknown" in any letter case.
                var country = _PropInfo.GetProp("ro.evritra.easyimage.code");
                if (string.IsNullOrEmpty(country))
                    country = _PropInfo.GetProp("persist.sys.withsim.country");
                // Carrier is a fresh lookup each time it is read here. If both country keys are
                // empty and the carrier is "Unknown", the getter returns whatever the second
                // lookup gave, empty or null.
                if (string.IsNullOrEmpty(country) && !string.IsNullOrEmpty(Carrier) && string.Compare(Carrier, "unknown", true) != 0)
                    country = Carrier;
                return country;
            }
        }

        public string FingerPrint
        {
            get
            {
                return _PropInfo.GetProp("ro.build.fingerprint");
            }
        }

        public string HWCode
        {
            get
            {
                // This is recomputed on every read from the cached PN. For 25-character PNs it
                // also reads ModelName each time.
                return GetHwCode();
            }
        }

        /// <summary>
        /// An empty value means "not yet found" and is the getter's signal to look the property up
        /// again.
        /// </summary>
        private string _imei1 = string.Empty;
        public string IMEI1
        {
            get
            {
                // An empty result is not kept, so the property is read again on every call until a
                // value is found.
                if (string.IsNullOrEmpty(_imei1))
                {
                    _imei1 = _PropInfo.GetProp("device.imei1");
                }
                return _imei1;
            }
            private set { this._imei1 = value; }
        }

        private string _imei2 = string.Empty;
        public string IMEI2
        {
            get
            {
                // This follows the same rule as IMEI1: only a non-empty value is kept.
                if (string.IsNullOrEmpty(_imei2))
                {
                    _imei2 = _PropInfo.GetProp("device.imei2");
                }
                return _imei2;
            }
            private set { this._imei2 = value; }
        }

        public string ModelName
        {
            get
            {
                var model = _PropInfo.GetProp("ro.product.model");
                if (!string.IsNullOrEmpty(model)) return model;
                // A missing model is reported as "UnKnown", never as empty.
                return "UnKnown";
            }
        }

        public string OtaModel
        {
            get
            {
                return _PropInfo.GetProp("ro.product.ota.model");
            }
        }

        public string ModelId
        {
            // This always returns empty because no property backs it.
            get { return string.Empty; }
        }

        public object Others
        {
            // It returns the same Props member that Load appends to, so a caller sees every loaded
            // entry rather than the named getters' cached values.
            get { return _PropInfo.Props; }
        }

        private string _pn = string.Empty;
        public string PN
        {
            get
            {
                if (string.IsNullOrEmpty(_pn))
                {
                    // GetPN scans all twelve keys each time it runs. Once it finds a PN, the value
                    // is kept, and HWCode relies on this cached result.
                    _pn = this.GetPN();
                }
                return _pn;
            }
            private set { this._pn = value; }
        }

        public string RomVersion
        {
            get
            {
                return _PropInfo.GetProp("ro.build.version.incremental");
            }
        }

        public string CustomerVersion
        {
            get
            {
                return _PropInfo.GetProp("ro.build.customer-version");
            }
        }

        public string RoHardWare
        {
            get { return _PropInfo.GetProp("ro.hardware"); }
        }

        private string _sn = string.Empty;
        public string SN
        {
            get
            {
                if (string.IsNullOrEmpty(_sn))
                {
                    // GetSN never returns null, so an empty value here means no serial was found,
                    // and the lookup repeats on the next read.
                    _sn = this.GetSN();
                }
                return _sn;
            }
            private set { this._sn = value; }
        }

        public double BatteryQuantityPercentage
        {
            get
            {
                double rslt = 0;
                // Values that do not parse, missing ones included, give 0.
                double.TryParse(_PropInfo.GetProp("battery.quantity"), out rslt);
                return rslt;
            }
        }

        private string _internalStoragePath = string.Empty;
        public string InternalStoragePath
        {
            get
            {
                // Unlike the WithUnit getters, both null and empty trigger another lookup here, so
                // only a real path is cached.
                if (!string.IsNullOrEmpty(_internalStoragePath)) return _internalStoragePath;
                _internalStoragePath = _PropInfo.GetProp("Internal.Storage.Path");
                return _internalStoragePath;
            }
        }

        private string _externalStoragePath = string.Empty;
        public string ExternalStoragePath
        {
            get
            {
                if (!string.IsNullOrEmpty(_externalStoragePath)) return _externalStoragePath;
                _externalStoragePath = _PropInfo.GetProp("External.Storage.Path");
                return _externalStoragePath;
            }
        }

        private string _totalExternalStorageWithUnit = string.Empty;
        public string TotalExternalStorageWithUnit
        {
            get
            {
                // The test is for exactly string.Empty, so a null property value is stored and
                // then returned on every later call without another lookup.
                if (_totalExternalStorageWithUnit == string.Empty)
                {
                    string prop = _PropInfo.GetProp("External.Storage.TotalWithUnit");
                    _totalExternalStorageWithUnit = prop;
                }
                return _totalExternalStorageWithUnit;
            }
        }

        private string _usedExternalStorageWithUnit = string.Empty;
        public string UsedExternalStorageWithUnit
        {
            get
            {
                // This uses the same exact-empty test as TotalExternalStorageWithUnit. A null
                // result is kept for good, while an empty string is looked up again next time.
                if (_usedExternalStorageWithUnit == string.Empty)
                {
                    string prop = _PropInfo.GetProp("External.Storage.UsedWithUnit");
                    _usedExternalStorageWithUnit = prop;
                }
                return _usedExternalStorageWithUnit;
            }
        }

        private string _totalInternalStorageWithUnit = string.Empty;
        public string TotalInternalStorageWithUnit
        {
            get
            {
                if (_totalInternalStorageWithUnit == string.Empty)
                {
                    string prop = _PropInfo.GetProp("Internal.Storage.TotalWithUnit");
                    _totalInternalStorageWithUnit = prop;
                }
                return _totalInternalStorageWithUnit;
            }
        }

        private string _usedInternalStorageWithUnit = string.Empty;
        public string UsedInternalStorageWithUnit
        {
            get
            {
                if (_usedInternalStorageWithUnit == string.Empty)
                {
                    string prop = _PropInfo.GetProp("Internal.Storage.UsedWithUnit");
                    _usedInternalStorageWithUnit = prop;
                }
                return _usedInternalStorageWithUnit;
            }
        }

        private string _freeExternalStorageWithUnit = string.Empty;
        public string FreeExternalStorageWithUnit
        {
            get
            {
                // Each WithUnit value is stored as the raw property text. No unit parsing or
                // conversion happens here.
                if (_freeExternalStorageWithUnit == string.Empty)
                {
                    string prop = _PropInfo.GetProp("External.Storage.FreeWithUnit");
                    _freeExternalStorageWithUnit = prop;
                }
                return _freeExternalStorageWithUnit;
            }
        }

        private string _freeInternalStorageWithUnit = string.Empty;
        public string FreeInternalStorageWithUnit
        {
            get
            {
                if (_freeInternalStorageWithUnit == string.Empty)
                {
                    string prop = _PropInfo.GetProp("Internal.Storage.FreeWithUnit");
                    _freeInternalStorageWithUnit = prop;
                }
                return _freeInternalStorageWithUnit;
            }
        }

        private long _totalExternalStorage = 0;
        public long TotalExternalStorage
        {
            get
            {
                // Zero means "not loaded", so a device reporting 0 or a value that does not parse
                // is read again on every call.
                if (_totalExternalStorage == 0)
                {
                    string prop = _PropInfo.GetProp("External.Storage.Total");
                    // An empty or null property leaves the field at 0 without parsing. A
                    // non-numeric value such as "12GB" makes TryParse give 0, so it is read again
                    // on the next call.
                    if (!string.IsNullOrEmpty(prop))
                    {
                        long rslt = 0;
                        long.TryParse(prop, out rslt);
                        _totalExternalStorage = rslt;
                    }
                }

                return _totalExternalStorage;
            }
        }

        private long _usedExternalStorage = 0;
        public long UsedExternalStorage
        {
            get
            {
                // Used is read and cached on its own and is not checked against Total.
                if (_usedExternalStorage == 0)
                {
                    string prop = _PropInfo.GetProp("External.Storage.Used");
                    if (!string.IsNullOrEmpty(prop))
                    {
                        long rslt = 0;
                        long.TryParse(prop, out rslt);
                        _usedExternalStorage = rslt;
                    }
                }

                return _usedExternalStorage;
            }
        }

        private long _totalInternalStorage = 0;
        public long TotalInternalStorage
        {
            get
            {
                if (_totalInternalStorage == 0)
                {
                    string prop = _PropInfo.GetProp("Internal.Storage.Total");
                    if (!string.IsNullOrEmpty(prop))
                    {
                        long rslt = 0;
                        long.TryParse(prop, out rslt);
                        _totalInternalStorage = rslt;
                    }
                }
                return _totalInternalStorage;
            }
        }

        private long _usedInternalStorage = 0;
        public long UsedInternalStorage
        {
            get
            {
                // This uses the same zero-means-unloaded rule as the other long storage getters.
                if (_usedInternalStorage == 0)
                {
                    string prop = _PropInfo.GetProp("Internal.Storage.Used");
                    if (!string.IsNullOrEmpty(prop))
                    {
                        long rslt = 0;
                        long.TryParse(prop, out rslt);
                        _usedInternalStorage = rslt;
                    }
                }
                return _usedInternalStorage;
            }
        }

        private long _freeExternalStorage = 0;
        public long FreeExternalStorage
        {
            get
            {
                // Free is read from its own key rather than computed as Total minus Used.
                if (_freeExternalStorage == 0)
                {
                    string prop = _PropInfo.GetProp("External.Storage.Free");
                    if (!string.IsNullOrEmpty(prop))
                    {
                        long rslt = 0;
                        long.TryParse(prop, out rslt);
                        _freeExternalStorage = rslt;
                    }
                }
                return _freeExternalStorage;
            }
        }

        private long _freeInternalStorage = 0;
        public long FreeInternalStorage
        {
            get
            {
                if (_freeInternalStorage == 0)
                {
                    string prop = _PropInfo.GetProp("Internal.Storage.Free");
                    if (!string.IsNullOrEmpty(prop))
                    {
                        long rslt = 0;
                        long.TryParse(prop, out rslt);
                        _freeInternalStorage = rslt;
                    }
                }
                return _freeInternalStorage;
            }
        }
        public string Operator
        {
            // This reads the phone.type property; no other key is consulted.
            get { return _PropInfo.GetProp("phone.type"); }
        }

        public string FsgVersion
        {
            // This always returns empty because no property backs it.
            get { return string.Empty; }
        }

        private string _processor = string.Empty;
        public string Processor
        {
            get {
                // The first non-empty value is kept, so later Loads cannot change it.
                if (string.IsNullOrEmpty(_processor))
                    _processor = _PropInfo.GetProp("processor");
                return _processor;
            
            }
        }

        private string _uptime = string.Empty;
        public string Uptime
        {
            get {
                // Because the first non-empty value is cached, later calls return the uptime read
                // on that first call, not a current figure.
                if (string.IsNullOrEmpty(_uptime))
                    _uptime = _PropInfo.GetProp("upTime");    
                return _uptime;
            }
        }

        public int ApiLevel
        {
            // Turning the text into an int is left to GetIntProp. The other version fields come
            // back as raw strings.
            get { return _PropInfo.GetIntProp("ro.build.version.sdk"); }
        }

        public string Category
        {
            get
            {
                string category = _PropInfo.GetProp("ro.evritra.device");
                // Anything other than "tablet", in any letter case, missing included, is reported
                // as "phone".
                if (category == null || !category.ToLowerInvariant().Equals("tablet"))
                {
                    category = "phone";
                }
                // A match keeps its original casing, so "Tablet" returns "Tablet", while "watch"
                // or a missing value returns "phone".
                return category;
            }
        }

        private string GetPN()
        {

            // Keys are tried in this order and the first usable value wins, so reordering them can
            // change which PN is reported.
            string[] Pnkeys = new string[] { "gsm.serial", "gsm.sn1", "ro.psnno", "sys.pn", "ro.pcbasn", "persist.sys.cit.sn", "serial", "sn1", "psnno", "pn", "gsm.sn", "persist.sys.pnvalue" };
            foreach (string key in Pnkeys)
            {
                string pn = _PropInfo.GetProp(key);
                if (!string.IsNullOrEmpty(pn))
                {
                    if (pn.Contains(" "))
                    {
                        // RemoveEmptyEntries skips leading and repeated spaces, so "  ABC12  X"
                        // gives "ABC12".
                        pn = pn.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                    // Only values of 18, 23 or 25 characters count as a PN; other values fall
                    // through to the next key. For "ABC12 X" the first space-separated token
                    // "ABC12" is tested.
                    if (pn.Length == 18 || pn.Length == 23 || pn.Length == 25)
                    {
                        return pn.Trim();
                    }
                }
            }
            // Returning empty makes PN try again on the next read and makes HWCode report no
            // hardware code.
            return string.Empty;
        }

        private string GetSN()
        {
            string retStr = string.Empty;
            if (string.IsNullOrEmpty(retStr))
            {
                // Only ro.serialno is consulted for the serial.
                retStr = _PropInfo.GetProp("ro.serialno");
            }
            // A null lookup is mapped to empty so that SN's cache check works, and surrounding
            // whitespace is dropped.
            return retStr == null ? string.Empty : retStr.Trim();
        }

        private string GetHwCode()
        {
            // Returning early here keeps the Substring calls below from running on an empty
            // string.
            if (string.IsNullOrEmpty(this.PN)) return string.Empty;
            string retStr = string.Empty;
            // The hardware code is two characters at an offset set by PN length: 18 gives
            // characters 3 and 4, 23 gives 14 and 15, and 25 gives 23 and 24 unless the model
            // matches below.
            switch (this.PN.Length)
            {
                case 18:
                    // Each offset fits its length: 3+2 is within 18, 14+2 is within 23, and 23+2
                    // equals 25, so Substring stays inside the PN.
                    retStr = this.PN.Substring(3, 2);
                    break;
                case 23:
                    retStr = this.PN.Substring(14, 2);
                    break;
                case 25:
                    // Spaces are stripped before the model name is compared, so "Evritra
                    // A2020a40" also takes the offset-14 branch.
                    if (ModelName != null && ModelName.Replace(" ", "").Equals("EvritraA2020a40", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The comparison uses the current culture's case rules, so
                        // "EVRITRAA2020A40" also matches.
                        retStr = this.PN.Substring(14, 2);
                    }
                    else
                    {
                        retStr = this.PN.Substring(23, 2);
                    }
                    break;
                default:
                    // Any other PN length yields an empty hardware code instead of an exception.
                    retStr = string.Empty;
                    break;
            }
            // Trim removes whitespace picked up in the two-character slice. For example, a slice
            // of "A " becomes "A".
            return retStr.Trim();
        }
        public string GetPropertyValue(string name)
        {
            // This is a raw lookup by any key, with none of the caching or fallbacks the named
            // getters add. Asking for "ro.product.model" when it is missing does not give
            // "UnKnown".
            return this._PropInfo.GetProp(name);
        }
    }
}
