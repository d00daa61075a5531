/*
 * Checks whether a connected Android device has newer firmware by querying an update service and
 * filling the device's ROM record from the XML reply. Load wraps the device in a fresh DeviceInfo.
 * GetNewRomVersion then builds a text-form query URL and reads the reply through
 * get_firmware_info, which writes each recognised field straight into CurrentDevice.CurrentRom. If
 * that reply cannot be used, it falls back to an HTML-form URL. A zero download size after parsing
 * means no update is available. Dispose stops the thread helper and clears the update handle.
 */
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.evrirex.vibeflash.Device;
using System;
using System.Xml;
using evritra.mivenor.service.common.log;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    public class FlashOperate
    {
        /// <summary>
        /// Pass count for the query loop; at its default of zero the loop still makes one pass, and
        /// a negative value makes none.
        /// </summary>
        private int firmware_cnt;
        private ThreadHelper threadHelper;
        /// <summary>
        /// Load replaces this object rather than updating it, so callers holding an earlier
        /// CurrentDevice keep the old instance.
        /// </summary>
        private DeviceInfo m_device;
        private DeviceStatus m_CurrentDeviceStatus;

        public ClientHandle firmware_update_handle { get; private set; }
        public DeviceInfo CurrentDevice => m_device;
        public DeviceStatus CurrentDeviceStatus
        {
            get
            {
                return m_CurrentDeviceStatus;
            }
            set
            {
                m_CurrentDeviceStatus = value;
            }
        }

        private string updateZipPath = string.Empty;

        public string ZipFullPath
        {
            get
            {
                return updateZipPath;
            }
        }

        /// <summary>
        /// Starts with an empty DeviceInfo so CurrentDevice is non-null before Load;
        /// GetNewRomVersion still returns null while that object's Device is null.
        /// </summary>
        public FlashOperate()
        {
            m_device = new DeviceInfo();
            threadHelper = new ThreadHelper();
        }

        /// <summary>
        /// Each call discards the previous DeviceInfo and any ROM data parsed into it, then
        /// initializes a new one from the given device.
        /// </summary>
        public void Load(IAndroidDevice device)
        {
            m_device = new DeviceInfo();
            m_device.Initialize(device);
        }

        public DeviceInfo GetNewRomVersion()
        {
            // do actual rom version check
            if (CurrentDevice == null || CurrentDevice.Device == null)
            {
                return null;
            }

            // Every path through the body returns, so at most one query round runs whatever
            // positive value firmware_cnt holds; with firmware_cnt at 0 the second clause admits i
            // == 0 once.
            for (int i = 0; (firmware_cnt > 0 && i < firmware_cnt) || (i == firmware_cnt && firmware_cnt == 0); i++)
            {
                // create the query url
                string query_url = get_query_url_text(CurrentDevice);
                LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_query(DeviceInfo device): get_query_url_text execute result: " + query_url);
                // The HTML-form query runs only when the text-form reply lacks the
                // firmwareupdate/firmware nodes or the fetch or parse throws; the fallback's own
                // result is not checked.
                if (!get_firmware_info(CurrentDevice, query_url))
                {
                    query_url = get_query_url_html(CurrentDevice);
                    LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_query(DeviceInfo device): get_query_url_html execute result: " + query_url);
                    get_firmware_info(CurrentDevice, query_url);
                }

                // Size is the only update signal: a missing, zero or unparsable size tag leaves 0
                // (for example <size>abc</size> gives 0), reported as already current. If both
                // queries fail, whatever size CurrentRom held before decides the result.
                if (CurrentDevice.CurrentRom.downloadFileSize == 0)
                {
                    LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_query(DeviceInfo device): the device have the latest version ");
                    return null;
                }
                LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_query(DeviceInfo device): the device have a new version ");
                // Returns the same DeviceInfo, now carrying the new version's fields in
                // CurrentRom.
                return CurrentDevice;
            }

            return null;
        }

        /// <summary>
        /// Returns false when the reply has no root firmwareupdate element with a firmware child,
        /// or when anything throws; returns true otherwise, even if the firmware element is empty.
        /// Fields are assigned as they are met, so an exception midway leaves the earlier ones
        /// written.
        /// </summary>
        private bool get_firmware_info(DeviceInfo device, string url)
        {
            try
            {
            
                XmlDocument doc = StaticHelper.get_xmldocument(url);
                XmlNode fu_node = doc.SelectSingleNode("firmwareupdate");
                if (fu_node == null)
                {
                    return false;
                }
                XmlNode firmware_node = fu_node.SelectSingleNode("firmware");
                if (firmware_node == null)
                {
                    return false;
                }
                // Tags not named in the switch are ignored, and a repeated tag overwrites the
                // earlier value.
                foreach (XmlNode t in firmware_node.ChildNodes)
                {
                    switch (t.Name)
                    {
                        case "name":
                            device.CurrentRom.NewVersionName= t.InnerText;
                            break;                       
                        case "object_to_name":
                            device.CurrentRom.object_to_name= t.InnerText;
                            break;
                        case "desc_en":
                            device.CurrentRom.desc_cn= t.InnerText;
                            break;
                        case "desc_url":
                            device.CurrentRom.desc_url = t.InnerText;
                            break;
                        case "md5":
                            device.CurrentRom.downloadMD5 = t.InnerText;
                            break;
                        // TryParse sets its output to 0 on failure, so bad text stores 0 instead
                        // of throwing.
                        case "size":
                            long l = 0L;
                            Int64.TryParse(t.InnerText, out l);
                            device.CurrentRom.downloadFileSize = l;
                            break;
                        case "level":
                            int k;
                            int.TryParse(t.InnerText, out k);
                            device.CurrentRom.downloadLevel = k;
                            break;
                        case "needbackup":
                            int k2;
                            int.TryParse(t.InnerText, out k2);
                            device.CurrentRom.needbackup= k2;
                            break;
                        // The file name is derived from the same URL text, so both fields describe
                        // one download.
                        case "downloadurl":
                            device.CurrentRom.downloadUrl = t.InnerText;
                            device.CurrentRom.downloadFileName = StaticHelper.FileNameAnalysis(t.InnerText);
                            break;                       
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.get_firmware_info: Exception", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Differs from get_query_url_text only in the action value. Model and version pass through
        /// ConvertSpecialStr before URL encoding, while the ID only goes through encoding.
        /// </summary>
        private string get_query_url_html(DeviceInfo device)
        {
            return string.Format("http://fus.example/firmware/3.1/updateservlet?action=querynewfirmwarehtml&devicemodel={0}&curfirmwarever={1}&deviceid={2}&locale=zh",
                StaticHelper.url_encode(StaticHelper.ConvertSpecialStr(device.ModelName)),
                StaticHelper.url_encode(StaticHelper.ConvertSpecialStr(device.Version)),
                StaticHelper.url_encode(device.ID));
        }

        /// <summary>
        /// Primary query form, tried first by GetNewRomVersion.
        /// </summary>
        private string get_query_url_text(DeviceInfo device)
        {
            return string.Format("http://fus.example/firmware/3.1/updateservlet?action=querynewfirmware&devicemodel={0}&curfirmwarever={1}&deviceid={2}&locale=zh",
                StaticHelper.url_encode(StaticHelper.ConvertSpecialStr(device.ModelName)),
                StaticHelper.url_encode(StaticHelper.ConvertSpecialStr(device.Version)),
                StaticHelper.url_encode(device.ID));
        }

        /// <summary>
        /// Because of the null check, a repeated call skips Stop; afterwards firmware_update_handle
        /// reads null.
        /// </summary>
        public void Dispose()
        {
            if (threadHelper != null)
            {
                threadHelper.Stop();
            }
            threadHelper = null;
            firmware_update_handle = null;
        }
    }
}
