/*
 * Builds a flash workflow that downloads a device's ROM and its extra resources. Load first asks
 * LoadFlashConfig for a FlashConfig, which merges the server's OTA flashing config with the ROM
 * already chosen on the DeviceInfo. It then wraps a single DownloadResources step in a workflow,
 * and gives that step the whole progress share. Every local file path comes from
 * GetLocalDownloadPath. If the server data is missing, or any file name resolves outside the
 * downloads folder, Load yields null instead of a workflow.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.evrirex.vibeflash.Device;
using System;
using System.Collections.Generic;
using System.IO;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class DownloadWorkflowLoader : IFlashWorkflowLoader
    {
        /// <summary>
        /// Supplies the model name for the download step and all inputs for building the config.
        /// </summary>
        private DeviceInfo deviceInfo;

        public DownloadWorkflowLoader(DeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
        }

        /// <summary>
        /// Returns null when no FlashConfig could be built, so callers must check before running
        /// the result.
        /// </summary>
        public IFlashWorkflow Load()
        {
            FlashConfig flashConfig = LoadFlashConfig(deviceInfo);
            if (null == flashConfig) return null;
            LogHelper.LogInstance.Info( "OTA Flash Config:" + flashConfig.ToString());
            FlashWorkflow workflow = new FlashWorkflow();
            List<IStep> stepList = new List<IStep>();
            DownloadResources downloadResources = new DownloadResources();
            // The step receives the workflow it belongs to before the workflow itself is loaded.
            downloadResources.Load("DownloadResources", deviceInfo.Device.ModelName, workflow);
            stepList.Add(downloadResources);
            WorkflowInfo workflowInfo = new WorkflowInfo();
            workflowInfo.Load("StandWorkflow", flashConfig, stepList);
            // Integer division followed by widening: the single step gets 100, whereas three steps
            // would each get 33.
            double percent = 100/ stepList.Count;
			foreach (var step in stepList)
            {
                step.Percent = percent;
			}
            // Runs only after every step has its Percent set.
            workflow.Load(workflowInfo);
            return workflow;
        }

        /// <summary>
        /// 刷机 前初始化配置的规格，从服务端获取相关文件
        /// </summary>
        private FlashConfig LoadFlashConfig(DeviceInfo deviceInfo)
        {
            FlashConfig flashConfig = new FlashConfig();
            //初始化设备相关的配置，刷机包名称，md5
            ServiceProxy sp = new ServiceProxy();
            // Server-side device settings, queried with the device's brand, model, hardware code
            // and operator.
            var deviceserverInfo = sp.GetOTAFlashingConfig(deviceInfo.Device.Brand, deviceInfo.Device.ModelName, deviceInfo.Device.HWCode, deviceInfo.Device.Operator);
            if (deviceserverInfo == null)
            {
                return null;
            }
            // The ROM to flash must already be chosen on the device info.
            if(deviceInfo.CurrentRom == null)
            {
                return null;
            }
            FlashDeviceInfo flashdeviceInfo = new FlashDeviceInfo();
            flashdeviceInfo.RawDeviceInfo = deviceInfo;
            flashdeviceInfo.ModelName = deviceserverInfo.modelName;
            flashdeviceInfo.HWCode = deviceserverInfo.hwcode;
            flashdeviceInfo.Operator = deviceserverInfo.carrier;
            flashdeviceInfo.IsInternalPath = deviceserverInfo.PushPathType;
            flashdeviceInfo.PushRomPath = deviceserverInfo.PushPath;
            flashdeviceInfo.PushPathType = deviceserverInfo.PushPathType;
            flashConfig.DeviceInfo = flashdeviceInfo;

            //Rom信息
            FlashRomInfo flashRomInfo = new FlashRomInfo();
            flashRomInfo.ServerName = deviceInfo.CurrentRom.downloadFileName;
            flashRomInfo.FileSize = deviceInfo.CurrentRom.downloadFileSize;
            flashRomInfo.MD5 = deviceInfo.CurrentRom.downloadMD5;
            flashRomInfo.DownloadURL = deviceInfo.CurrentRom.downloadUrl;
            // A null path means the server file name points outside the downloads folder, and the
            // whole config is dropped.
            flashRomInfo.LocalFullName = GetLocalDownloadPath(flashRomInfo.ServerName);
            if (flashRomInfo.LocalFullName == null)
            {
                return null;
            }
            flashConfig.RomInfo = flashRomInfo;

			//Rom包的相关资源
            List<FlashAPKInfo> lstFlashAPKInfo = null;
            if (deviceserverInfo.Resources != null && deviceserverInfo.Resources.Count>0)
            {
                lstFlashAPKInfo = new List<FlashAPKInfo>();
                foreach (var entityResource in deviceserverInfo.Resources )
                {
                    string localFullName = GetLocalDownloadPath(entityResource.ResourceName);
                    if (localFullName == null)
                    {
                        return null;
                    }
					// Each resource gets a size of 0, and a missing permission flag counts as
					// false.
					lstFlashAPKInfo.Add(new FlashAPKInfo()
					{
						ServerName = entityResource.ResourceName,
						DownloadURL = entityResource.ResourceUrl,
						FileSize = 0,
						MD5 = entityResource.Md5,
						IsRequestSystemPermission = entityResource.NeedSysPermission == null ? false : Convert.ToBoolean(entityResource.NeedSysPermission),
						LocalFullName = localFullName
					});
                }
            }
            // Stays null when the server lists no resources.
            flashConfig.APKsInfo = lstFlashAPKInfo;
            return flashConfig;
        }

        /// <summary>
        /// Maps a server file name into the "downloads" folder under the application base
        /// directory, for example "rom.zip" to BaseDirectory\downloads\rom.zip. An empty name
        /// yields the folder itself. A name such as "..\x" resolves outside that folder and yields
        /// null.
        /// </summary>
        private static string GetLocalDownloadPath(string fileName)
        {
            string downloadDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "downloads");
            if (string.IsNullOrEmpty(fileName))
            {
                return Path.Combine(downloadDir, string.Empty);
            }
            string localPath = Path.Combine(downloadDir, fileName);
            // Appending a separator means a sibling folder such as "downloadsX" does not pass the
            // prefix check.
            string baseFull = Path.GetFullPath(downloadDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(localPath);
            if (!fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return localPath;
        }
    }
}
