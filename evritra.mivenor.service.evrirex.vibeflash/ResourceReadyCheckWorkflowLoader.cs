/*
 * Builds a one-step workflow that checks whether a device's flash resources are downloaded. Load
 * first calls LoadFlashConfig, which queries the remote service with the device's brand, model, HW
 * code and operator. That method merges the response with the device's current ROM into a
 * FlashConfig. Load then binds a ResourceReadyCheck step to a new workflow and passes the config
 * as the workflow's Args. Finally it splits 100 percent across the steps and loads the workflow. A
 * null config makes Load return null instead of a workflow.
 */
using System;
using System.Collections.Generic;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.evrirex.vibeflash.Device;
using evritra.mivenor.service.common.utilities;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class ResourceReadyCheckWorkflowLoader : IFlashWorkflowLoader
    {
        private DeviceInfo deviceInfo;

        public ResourceReadyCheckWorkflowLoader(DeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
        }

        public IFlashWorkflow Load()
        {
            //Load config
            FlashConfig flashConfig = LoadFlashConfig(this.deviceInfo);
            // Null arises when the server returns nothing or the device has no current ROM.
            if (flashConfig == null)
            {
                //Finish  
                return null;
            }
            LogHelper.LogInstance.Debug("OTA Flash Config:" + flashConfig.ToString());
            //Work flow
            FlashWorkflow workflow = new FlashWorkflow();
            List<IStep> steps = new List<IStep>();

            IStep current = new ResourceReadyCheck();
            // The step is bound to the workflow here, before the workflow itself is loaded with
            // the info at the end.
            current.Load("ResourceReadlyCheck", null, workflow);
            steps.Add(current);

            WorkflowInfo workflowInfo = new WorkflowInfo();
            // The FlashConfig is the workflow's Args; ResourceReadyCheck casts Args back to
            // FlashConfig.
            workflowInfo.Load("StandWorkflow", flashConfig, steps);

            // 100 / steps.Count is integer division widened to double; with the single step here
            // it gives 100.
            double EachStepPercent = 100 / steps.Count;
            foreach (IStep step in steps)
            {
                step.Percent = EachStepPercent;
            }

            // The workflow is loaded only after every step has its percent, so it receives fully
            // prepared steps.
            workflow.Load(workflowInfo);
            return workflow;

        }

        private FlashConfig LoadFlashConfig(DeviceInfo deviceInfo)
        {
            FlashConfig flashConfig = new FlashConfig();
            ServiceProxy remoteProxy = new ServiceProxy();
            evritra.mivenor.service.common.webservices.Entity.DeviceInfo deviceInfoResponse = remoteProxy.GetOTAFlashingConfig(deviceInfo.Device.Brand, deviceInfo.Device.ModelName, deviceInfo.Device.HWCode, deviceInfo.Device.Operator);
            // The remote call is made before CurrentRom is checked, so it happens even for a
            // device without a ROM.
            if (deviceInfoResponse == null) { return null; }
            if (deviceInfo.CurrentRom == null) { return null; }
            FlashDeviceInfo flashDeviceInfo = new FlashDeviceInfo();
            flashDeviceInfo.RawDeviceInfo = deviceInfo;
            flashDeviceInfo.ModelName = deviceInfoResponse.modelName;
            flashDeviceInfo.HWCode = deviceInfoResponse.hwcode;
            flashDeviceInfo.Operator = deviceInfoResponse.carrier;
            flashDeviceInfo.IsInternalPath = deviceInfoResponse.PushPathType;
            flashDeviceInfo.PushRomPath = deviceInfoResponse.PushPath;
            flashDeviceInfo.PushPathType = deviceInfoResponse.PushPathType;
            flashConfig.DeviceInfo = flashDeviceInfo;

            FlashRomInfo flashRomInfo = new FlashRomInfo();
            // ROM details come from the device's CurrentRom, while device fields come from the
            // server response.
            flashRomInfo.ServerName = deviceInfo.CurrentRom.downloadFileName;
            flashRomInfo.FileSize = deviceInfo.CurrentRom.downloadFileSize;
            flashRomInfo.MD5 = deviceInfo.CurrentRom.downloadMD5;
            flashRomInfo.DownloadURL = deviceInfo.CurrentRom.downloadUrl;
            // For a ServerName of "a.zip" the path is the base directory, then "downloads", then
            // "a.zip". A null or empty name yields the downloads folder itself.
            flashRomInfo.LocalFullName = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "downloads", string.IsNullOrEmpty(flashRomInfo.ServerName) ? string.Empty : flashRomInfo.ServerName);
            flashConfig.RomInfo = flashRomInfo;

            // APKsInfo stays null when the response lists no resources, which makes
            // ResourceReadyCheck fail with NoAPKConfigInfo.
            List<FlashAPKInfo> aPKsInfo = null;
            if (deviceInfoResponse.Resources != null && deviceInfoResponse.Resources.Count > 0)
            {
                aPKsInfo = new List<FlashAPKInfo>();
                foreach (evritra.mivenor.service.common.webservices.Entity.Resource r in deviceInfoResponse.Resources)
                {
                    // Each APK's size is left at 0, and a null NeedSysPermission counts as false.
                    aPKsInfo.Add(new FlashAPKInfo
                    {
                        ServerName = r.ResourceName,
                        DownloadURL = r.ResourceUrl,
                        FileSize = 0,
                        MD5 = r.Md5,
                        IsRequestSystemPermission = r.NeedSysPermission == null ? false : r.NeedSysPermission.Value,
                        LocalFullName = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "downloads", string.IsNullOrEmpty(r.ResourceName) ? string.Empty : r.ResourceName)
                    });
                }
            }
            flashConfig.APKsInfo = aPKsInfo;
            return flashConfig;

        }
    }


}
