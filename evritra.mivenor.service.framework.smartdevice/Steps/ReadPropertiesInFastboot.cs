/*
 * Reads a fixed set of device values over fastboot and publishes them as this step's result info.
 * Run first takes an optional timeout from the step args, then calls the nine Read methods in a
 * fixed order. Each Read method passes a variable name to Do, which builds the command and runs it
 * through ProcessShell with the shared timeOut and tool path. Do hands the output to
 * GetValueFromResp for parsing and retries once on a failed read. Each value is stored in Log
 * under its own key, and the collected info is then sent through MessageHandlerHelper as "data".
 */
using evritra.mivenor.service.framework;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.common;
using evritra.mivenor.service.common.log;
using System.Collections.Generic;
using System;
using System.Threading;
using System.Linq;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    /// <summary>
    /// Build step that collects fastboot variables into Log and reports them as one message.
    /// </summary>
    public class ReadPropertiesInFastboot : BaseStep
    {
        private string m_deviceId;

        private string TAG
        {
            get { return this.GetType().FullName;}
        }
        public override void Run()
        {
            Device device = this.Recipe.Info.Args.Device;
            if (device != null)
            {
                m_deviceId = device.ID;
            }
            m_deviceId = Device.Instance.ID;
            // This must run before the reads, because Do passes the timeOut field to every shell
            // call.
            if (Info.Args.Timeout != null)
            {
                this.timeOut = Info.Args.Timeout;
            }
            
           
            ReadSku();            
            ReadFingerPrint();
            ReadRoCarrier();
            ReadFsgVersion();
            ReadImei();
            ReadBlurVersion();
            ReadSoftVersion();
            ReadSimCount();
            ReadTrackId();
            // Passed is recorded without checking the read values, so a value that could not be
            // read is still added as null or empty.
            Log.AddResult(Name, Result.Passed);
            // Log.Info holds every key and value added by the Read methods above.
            RecipeMessage msg = new RecipeMessage() { Message = Log.Info, UseCase = Log.UseCase };
            MessageHandlerHelper.Instance.Notify("data", msg);
        }

        private void ReadSku()
        {
            string element = "sku";
            // The sku value is stored under the key "modelName".
            string modelName = Do(element);
            Log.AddInfo("modelName", modelName);
        }
        private void ReadTrackId()
        {
            string element = "serialno";
            string serialno = Do(element);
            Log.AddInfo("serialno", serialno);
        }

        private void ReadImei()
        {
            string element = "imei";
            string imei = Do(element);
            Log.AddInfo("imei", imei);
        }

        

        private void ReadRoCarrier()
        {
            string element = "ro.carrier";
            string roCarrier = Do(element);
            Log.AddInfo("roCarrier", roCarrier);
        }

        private void ReadFsgVersion()
        {
            string element = "version-baseband";
            string fsgVersion = Do(element);
            // Only this value is also written to both log sinks after the read, on top of the
            // per-attempt logging in Do.
            string logMessage = string.Format("[{0}] Read [{1}] finally value: {2}", Log.UseCase, element, fsgVersion);
            LogHelper.LogInstance.Info(logMessage);
            BusinessLog.Instance.Write(LogLevel.INFO, Log.UseCase.ToString(), logMessage);
            Log.AddInfo("fsgVersion", fsgVersion);
        }

        private void ReadFingerPrint()
        {
            string element = "ro.build.fingerprint";
            string fingerPrint = Do(element);
            Log.AddInfo("fingerPrint", fingerPrint);
        }

        private void ReadBlurVersion()
        {
            string element = "ro.build.version.full";
            string blurVersion = Do(element);
            Log.AddInfo("blurVersion", blurVersion);
        }

        private void ReadSoftVersion()
        {
            string element = "ro.build.version.qcom";
            string softVersion = Do(element);
            Log.AddInfo("softwareVersion", softVersion);
        }

        private void ReadSimCount()
        {
            string element = "oem hw dualsim";
            // This is sent as a raw OEM command without the "getvar " prefix. GetValueFromResp
            // therefore takes the text after the first colon on the line that mentions dualsim.
            string simCount = Do(element, false);
            if (!string.IsNullOrEmpty(simCount))
            {
                
                // "true" in any case maps to "Dual", and any other non-empty reply maps to
                // "Single".
                if (simCount.Equals("true", StringComparison.CurrentCultureIgnoreCase))
                {
                    simCount = "Dual";
                }
                else
                {
                    simCount = "Single";
                }
            }
            else
            {
                simCount = null;
            }
            Log.AddInfo("simCount", simCount);
        }
        /// <summary>
        /// These are matched as substrings of the lower-cased value. Any value containing one of
        /// them, including plain "found", counts as a failed read.
        /// </summary>
        private List<string> _ReadError = new List<string>() { "failed", "not found", "found" };
        /// <summary>
        /// This is the default passed to every shell call, and Run replaces it when the args carry
        /// a timeout.
        /// </summary>
        private int timeOut = 2000;

        private string Do(string element,bool getvar = true)
        {
            // There are at most two attempts. The first failure, with totalRetries still 1, waits
            // and loops, and the while test drops the count to 0. The second attempt then always
            // takes the else branch and ends the loop.
            int defaultRetries = 1;
            int totalRetries = defaultRetries;
            string data = null;
            string ret = null;
            string param = element;
            if (getvar)
            {
                param = "getvar " + element;
            }

            string path = LoadToolPath();
            do
            {
                ret = ProcessShell.Instance.Shell(Device.Instance.ID, param,timeOut,path);
                data = GetValueFromResp(ret, element);
                // An empty string counts as a successful read here, so an empty response returns
                // "" on the first attempt without a retry.
                if (totalRetries > 0 && (data == null || _ReadError.Exists(n => data.ToLowerInvariant().Contains(n))))
                {
                    LogHelper.LogInstance.Info(string.Format("[{0}] Failed to read [{1}] in fastboot, will try again", Log.UseCase, element));
                    BusinessLog.Instance.Write(LogLevel.INFO, Log.UseCase.ToString(), string.Format("Failed to read [{0}] in fastboot, will try again", element));
                    // The predicate is never true, so this blocks for the full 500 ms before the
                    // next attempt.
                    SpinWait.SpinUntil(() => false, 500);
                }
                else
                {
                    LogHelper.LogInstance.Info(string.Format("[{0}] Read [{1}]: {2}", Log.UseCase, element, data));
                    BusinessLog.Instance.Write(LogLevel.INFO, Log.UseCase.ToString(), string.Format("Read [{0}]: {1}", element, data));
                  

                    // On the last attempt, error text is still logged as read but is returned as
                    // null.
                    if (data != null && _ReadError.Exists(n => data.ToLowerInvariant().Contains(n)))
                    {
                        data = null;
                    }
                    break;
                }
            } while (totalRetries-- > 0);

            return data;
        }
        private string GetValueFromResp(string data, string element)
        {
            #region Format response

            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            string retValue = string.Empty;
            // Lines are split on CRLF only.
            string[] contents = data.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var e in contents)
            {
                // For the dual-SIM query, the first line containing "dualsim" wins, and only the
                // text between its first and second colon is returned.
                if (element == "oem hw dualsim" && e.Contains("dualsim"))
                {
                    string[] resultTemp = e.Split(':');
                    if (resultTemp.Length > 1)
                    {
                        return resultTemp[1].Trim();
                    }
                }

                if (e.Contains(element))
                {
                    // For example, the line "x: a:b" splits into "x", " a" and "b", which rebuilds
                    // as "a:b". Only the first piece is trimmed.
                    string[] s = e.Split(':');
                    if (s.Length > 1)
                    {
                        var v = s[1].Trim();

                        // A piece equal to "Done" in any case is skipped. Values from every other
                        // matching line are joined with no separator.
                        if (string.Compare(v, "Done", true) != 0)
                        {
                            retValue += v;
                            for (int i = 2; i < s.Length; i++)
                            {
                                retValue += ":" + s[i];
                            }
                        }
                    }
                }
                
            }
           

                
            return retValue;
            #endregion
        }
    }
}
