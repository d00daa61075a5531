using System.Collections.Generic;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;

namespace evritra.mivenor.service.evrirex.rescue.Unity
{
    /// <summary>
    /// What the rescue report says of the phone, gathered while the wizard runs.
    /// </summary>
    public class SyncRescueFlashInfo
    {
        /// <summary>
        /// The values a phone read in fastboot must give for its resources to be found.
        /// </summary>
        private static readonly string[] RequiredFastbootParams = { "modelName", "fingerPrint", "roCarrier" };

        private SortedList<string, string> fastbootInfo = new SortedList<string, string>();

        public static SyncRescueFlashInfo CurrentInfo { get; } = new SyncRescueFlashInfo();

        public RescueDeviceInfoModel rescueInfo { get; private set; } = new RescueDeviceInfoModel();

        /// <summary>
        /// A new report for a phone read in fastboot.
        /// </summary>
        public void GetFastBootFlashInfo(SortedList<string, string> readInfo)
        {
            fastbootInfo = new SortedList<string, string>(readInfo);
            string imei;
            rescueInfo = new RescueDeviceInfoModel();
            rescueInfo.IMEI = readInfo.TryGetValue("imei", out imei) ? imei : null;
        }

        /// <summary>
        /// A new report for a phone whose resources the user's answers found.
        /// </summary>
        public void GetRescueFlashInfo(ResourceRequestModel request, ResourceResponseModel response)
        {
            rescueInfo = new RescueDeviceInfoModel();
            rescueInfo.ModelName = response.ModelName ?? request.GetParameter("modelName");
        }

        /// <summary>
        /// False when the phone's reading lacks a value the resources are found by; missParams
        /// names them.
        /// </summary>
        public bool ModelFastbootParamsReadCheck(out string missParams, string platform)
        {
            List<string> missing = new List<string>();
            foreach (string key in RequiredFastbootParams)
            {
                string value;
                if (!fastbootInfo.TryGetValue(key, out value) || string.IsNullOrEmpty(value))
                {
                    missing.Add(key);
                }
            }
            missParams = missing.Count == 0 ? null : string.Join(", ", missing);
            return missing.Count == 0;
        }
    }
}
