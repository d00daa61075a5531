/*
 * Reads the device's SKU with the fastboot command "getvar sku", shows it to the user through a
 * notification keyed "check_fastboot_modelname", and records the step as Passed only when that
 * notification returns true. ReadFastbootDeviceModelName runs the shell command, with one delayed
 * retry, and passes each reply to GetValueFromResp, which takes the text after the first colon
 * from matching lines. A value containing an error word is never returned: it is retried first,
 * then turned into null.
 */
using System;
using System.Collections.Generic;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.services.Device;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class FastbootDeviceMatchCheck : BaseStep
    {
        private int timeOut = 2000;
        /// <summary>
        /// Any SKU that contains one of these words, compared in lower case, counts as a failed
        /// read rather than a value.
        /// </summary>
        private List<string> _ReadError = new List<string> { "failed", "not found","found" };
        public override void Run()
        {
            var fastboot_modelname = ReadFastbootDeviceModelName();
            LogHelper.LogInstance.Debug($"[{Log.UseCase}] read fastboot modelname: {fastboot_modelname}");

            var result = MessageBoxHelper.Instance.Message?.Notify("check_fastboot_modelname", fastboot_modelname);
            var status = Result.Passed;
            // A missing notifier, a null reply or false all end the step as Quit; the cast assumes
            // any non-null reply is a bool.
            if (result == null || (bool)result == false)
                status = Result.Quit;
            Log.AddResult(Name, status);
        }
        protected string ReadFastbootDeviceModelName()
        {
            const int tryCount = 1;
            var i = tryCount;
            string sku = null;
            string response = null;
            string fastboot_path = LoadToolPath();
            do
            {
                response = ProcessShell.Instance.Shell(Device.Instance.ID, "getvar sku", timeOut, fastboot_path);
                sku = GetValueFromResp(response, "sku");
                // Only the first pass, while i is 1, pauses one second and retries, also after an
                // empty reply. The loop check then drops i to 0, so at most two reads are made.
                if (i > 0 && (string.IsNullOrEmpty(sku) || _ReadError.Exists(n => sku.ToLowerInvariant().Contains(n))))
                {
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
                // On the last pass an error word turns the value into null, but an empty value
                // comes back as an empty string.
                if (sku != null && _ReadError.Exists(n => sku.ToLowerInvariant().Contains(n)))
                    sku = null;
                break;
            } while (i-- > 0);
            return sku;
        }
        private string GetValueFromResp(string data, string element)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }
            string result = string.Empty;
            string[] dataArray = data.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string meta in dataArray)
            {
                // Dualsim lines return the untrimmed text after the first colon at once, without
                // the Done check.
                if (element == "oem hw dualsim" && meta.Contains("dualsim"))
                {
                    string[] kv = meta.Split(':');
                    if (kv.Length > 1)
                        return kv[1];
                }
                if (meta.Contains(element))
                {
                    string[] kv = meta.Split(':');
                    if (kv.Length > 1)
                    {
                        string kv1 = kv[1].Trim();
                        // Lines whose value is Done are skipped. Later parts are rejoined, so
                        // "(bootloader) sku: AB:12" yields "AB:12", and the values of several
                        // matching lines are concatenated.
                        if (string.Compare(kv1, "Done", true) != 0)
                        {
                            result += kv1;
                            for (int i = 2; i < kv.Length; i++)
                            {
                                result += ":" + kv[i];
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
