/*
 * Builds the standard over-the-air flash workflow for one device. It gets the device's flashing
 * settings from a web service and combines them with the device's current ROM record into a
 * FlashConfig. It then creates four steps in a fixed order: install APK, start recovery APK, push
 * ROM, start recovery mode, and wraps them in a FlashWorkflow. Load returns null when the service
 * has no entry for the device or the device has no current ROM.
 */
using System;
using System.Collections.Generic;
using evritra.mivenor.service.evrirex.vibeflash.Device;
using evritra.mivenor.service.common.webservices.Entity;
using evritra.mivenor.service.common.log;
using System.IO;
using DeviceInfo = evritra.mivenor.service.evrirex.vibeflash.Device.DeviceInfo;

namespace evritra.mivenor.service.evrirex.vibeflash
{
	public class StandardFlashWorkflowLoader : IFlashWorkflowLoader
	{
		private DeviceInfo deviceInfo;

		public StandardFlashWorkflowLoader(DeviceInfo deviceInfo)
		{
			this.deviceInfo = deviceInfo;
		}

		public IFlashWorkflow Load()
		{
			FlashConfig flashConfig = LoadFlashConfig(deviceInfo);
			if (flashConfig == null)
			{
				return null;
			}
			LogHelper.LogInstance.Debug("OTA Flash Config:" + flashConfig.ToString());
			FlashWorkflow fw = new FlashWorkflow();
			List<IStep> steps = new List<IStep>();
			InstallAPK installAPK = new InstallAPK();
			// Each step is given its name and the workflow that owns it before fw.Load runs.
			installAPK.Load("InstallAPK", null, fw);
			steps.Add(installAPK);

			StartRecoveryAPK startRecoveryAPK = new StartRecoveryAPK();
			startRecoveryAPK.Load("StartRecoveryAPK", null, fw);
			steps.Add(startRecoveryAPK);

			PushRom pushRom = new PushRom();
			pushRom.Load("PushRom", null, fw);
			steps.Add(pushRom);

			StartRecoveryMode startRecoveryMode = new StartRecoveryMode();
			startRecoveryMode.Load("StartRecoveryMode", null, fw);
			steps.Add(startRecoveryMode);

			WorkflowInfo wfi = new WorkflowInfo();
			// The config becomes the workflow Args, which InPut stamps on every message head.
			wfi.Load("StandWorkflow", flashConfig, steps);

			// Each step's share of 100 comes from integer division, so four steps get 25 each.
			double per = 100 / steps.Count;

			foreach (IStep step in steps)
			{
				step.Percent = per;
			}

			fw.Load(wfi);
			return fw;
		}

		private FlashConfig LoadFlashConfig(DeviceInfo deviceInfo)
		{
			FlashConfig flashConfig = new FlashConfig();
			ServiceProxy proxy = new ServiceProxy();
			// The device is looked up by brand, model name, hardware code and operator.
			evritra.mivenor.service.common.webservices.Entity.DeviceInfo info = proxy.GetOTAFlashingConfig(deviceInfo.Device.Brand, deviceInfo.Device.ModelName, deviceInfo.Device.HWCode, deviceInfo.Device.Operator);
			if (info == null)
			{
				return null;
			}
			LogHelper.LogInstance.Info("OTA Flash Server Config:" + info.ToString());
			if (deviceInfo.CurrentRom == null)
			{
				return null;
			}
			FlashDeviceInfo flashdeviceInfo = new FlashDeviceInfo();
			flashdeviceInfo.RawDeviceInfo = deviceInfo;
			flashdeviceInfo.ModelName = info.modelName;
			flashdeviceInfo.HWCode = info.hwcode;
			flashdeviceInfo.Operator = info.carrier;

			flashdeviceInfo.IsInternalPath = info.PushPathType;
			flashdeviceInfo.PushRomPath = info.PushPath;
			flashdeviceInfo.PushPathType = info.PushPathType;

			flashConfig.DeviceInfo = flashdeviceInfo;


			// The ROM details come from the device's current ROM, and the local path points into
			// the downloads folder.
			FlashRomInfo flashRomInfo = new FlashRomInfo();
			flashRomInfo.ServerName = deviceInfo.CurrentRom.downloadFileName;

			flashRomInfo.FileSize = deviceInfo.CurrentRom.downloadFileSize;
			flashRomInfo.MD5 = deviceInfo.CurrentRom.downloadMD5;
			flashRomInfo.DownloadURL = deviceInfo.CurrentRom.downloadUrl;
			flashRomInfo.LocalFullName = GetDownloadPath(flashRomInfo.ServerName);
			flashConfig.RomInfo = flashRomInfo;


			// The list stays null, not empty, when the server returns no resources. APK sizes are
			// set to 0, and a missing system-permission flag counts as false.
			List<FlashAPKInfo> flashAPKInfoList = null;

			if (info.Resources != null && info.Resources.Count > 0)
			{
				flashAPKInfoList = new List<FlashAPKInfo>();
				foreach (Resource item in info.Resources)
				{
					flashAPKInfoList.Add(new FlashAPKInfo
					{
						ServerName = item.ResourceName,
						DownloadURL = item.ResourceUrl,
						FileSize = 0L,
						MD5 = item.Md5,
						IsRequestSystemPermission = item.NeedSysPermission.HasValue ? item.NeedSysPermission.Value : false,
						LocalFullName = GetDownloadPath(item.ResourceName)
					});
				}
			}
			flashConfig.APKsInfo = flashAPKInfoList;
			return flashConfig;
		}

		/// <summary>
		/// Builds a path inside the downloads folder under the app's base directory. A null or
		/// empty name returns the folder itself. If the resolved path does not start with the
		/// folder plus a separator (compared case-insensitively), only the last name part is kept,
		/// so "..\\rom.zip" becomes downloads\\rom.zip and "." or ".." gives the folder.
		/// </summary>
		private static string GetDownloadPath(string fileName)
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "downloads");
			if (string.IsNullOrEmpty(fileName))
			{
				return Path.Combine(folder, string.Empty);
			}
			string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string fullName = Path.GetFullPath(Path.Combine(fullFolder, fileName));
			if (!fullName.StartsWith(fullFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
			{
				string name = Path.GetFileName(fileName);
				fullName = Path.Combine(fullFolder, (name == "." || name == "..") ? string.Empty : name);
			}
			return fullName;
		}
	}
}
