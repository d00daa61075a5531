/*
 * Drives one Android device through a firmware update over adb. Connecting makes sure a helper
 * package is installed and queries an update server. A download controller fetches the image, a
 * transfer pushes it to device storage, and an update step reinstalls helper packages and starts
 * the install. Long steps run as tasks on a shared ThreadHelper and report back by setting
 * DeviceInfo.Status and firing progress, so callers watch status rather than return values. The
 * expected order is connect_phone (which chains into firmware_query), then
 * firmware_download_start, then firmware_transfer once the completed download has been renamed to
 * update.zip, and then the update step, which runs while firmware_update_handle is active.
 */
using evritra.mivenor.service.framework.download.DownloadControllerImpl;
using evritra.mivenor.service.framework.download.DownloadUnity;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.evrirex.vibeflash.Adb;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.evrirex.vibeflash.Device;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using LogHelper = evritra.mivenor.service.common.log.LogHelper;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
	public class FlashOperateBackup
	{
		/// <summary>
		/// Fixed name that every completed download is renamed to and pushed under on the device;
		/// the transfer progress listing looks for this same name.
		/// </summary>
		private static readonly string updateFileName = "update.zip";

		private string updateZipPath = string.Empty;

		/// <summary>
		/// Number of query passes firmware_query_thread makes; connect sets it to 1, and a value of
		/// 0 also yields one pass because of the loop's second clause.
		/// </summary>
		private int firmware_cnt;

		/// <summary>
		/// Download engine used for every device; its status callbacks are wired in the
		/// constructor.
		/// </summary>
		private GeneralDownloadController controller;

		/// <summary>
		/// Runs every background task this class queues; Dispose sets it to null, after which
		/// nothing may be scheduled.
		/// </summary>
		private ThreadHelper threadHelper;

		/// <summary>
		/// Handle of the update task; firmware_update_thread keeps installing and polling only
		/// while its active flag is set.
		/// </summary>
		public ClientHandle firmware_update_handle { get; private set; }

		/// <summary>
		/// Handle of the current transfer task, kept so firmware_transfer_thread can poll its
		/// active flag and stop early.
		/// </summary>
		private ClientHandle firmware_transfer_handle;

		/// <summary>
		/// Device whose ROM was last handed to the controller, compared on the next start to decide
		/// whether the earlier download is stopped.
		/// </summary>
		private DeviceInfo old_downloadDevice;

		/// <summary>
		/// Device of the current session; connect_phone replaces it and StopAllThread sets it to
		/// null.
		/// </summary>
		private DeviceInfo m_device;

		/// <summary>
		/// Outcome of the offline update path; it starts true, so anything short of a completed
		/// check reports failure.
		/// </summary>
		private bool err = true;

		public DeviceInfo CurrentDevice
		{
			get
			{
				return m_device;
			}
		}

		private DeviceStatus m_CurrentDeviceStatus;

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

		public string ZipFullPath
		{
			get
			{
				return updateZipPath;
			}
		}

		/// <summary>
		/// Raised for each controller status change after the completed-file rename, and for tasks
		/// the controller reports as already existing.
		/// </summary>
		public event EventDownloadStatusChanged OnDownloadStatusChanged;

		/// <summary>
		/// Registers both controller callbacks before any download can start, so no status change
		/// arrives unhandled.
		/// </summary>
		public FlashOperateBackup()
		{
			controller = new GeneralDownloadController();
			m_device = new DeviceInfo();
			controller.DownloadStatusChanged = FireDownloadStatusChanged;
			controller.ExistedDownloadTask = FireExistedDownloadTask;
			threadHelper = new ThreadHelper();
		}

		/// <summary>
		/// Replaces the session device at once, then initializes it and runs the connect sequence
		/// on a helper task; exceptions there are logged, not rethrown.
		/// </summary>
		public void connect_phone(IAndroidDevice device)
		{
			m_device = new DeviceInfo();
			threadHelper.Start(threadHelper.AddTask(delegate
			{
				try
				{
					connect_phone_thread(device);
				}
				catch (Exception arg)
				{
					LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.connect_phone: Execute connect_phone_thread Exception", arg);
				}
			}));
		}

		/// <summary>
		/// Initializes the device (skipped for null, which leaves an empty DeviceInfo), makes sure
		/// the helper package is installed, marks the device initialized and starts one firmware
		/// query. It always returns 1, and connect_phone discards the value.
		/// </summary>
		private int connect_phone_thread(IAndroidDevice device)
		{
			if (device != null)
			{
				m_device.Initialize(device);
			}
			LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.connect_phone(DeviceInfo device): Get Device Internal Storage Info And External Storage Info");
			PrivateDeviceInfo(m_device);
			try
			{
				// Sent before the install check; a failure is only logged because the receiver may
				// not be installed yet.
				AdbCmdRunner.ExecuteAdbCommandNoReturn(AdbCmdRunner.AdbShellCommand(string.Format("am broadcast -a com.evritra.onekeyupdate.action.START_ANALYTICS -n {0}", Content.receiver_name)));
			}
			catch (Exception)
			{
				LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.connect_phone(DeviceInfo device): broadcast intent data failed");
			}
			if (!is_apk_installed("com.evritra.onekeyupdate"))
			{
				LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.connect_phone(DeviceInfo device): apk havn't install");
				// Connect installs only the first package; the update step tries every package in
				// order.
				string cmd = $"install \"{Content.signed_apk[0]}\"";
				LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.connect_phone(DeviceInfo device): install apk 'OnekeyUpdate_signed_rdv2.apk'");
				string installResult = AdbCmdRunner.ExecuteAdbCommand(new AdbCommand(cmd), true);
				installResult = installResult.ToLower().Trim();
				// Empty output or any of fail, can't or error counts as failure, except when the
				// text reports that the package already exists: 'failure
				// [install_failed_already_exists]' is taken as installed.
				if ((installResult.Length == 0 || installResult.Contains("fail") || installResult.Contains("can't") || installResult.Contains("error")) && !installResult.Contains("install_failed_already_exists"))
				{
					LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.connect_phone(DeviceInfo device): install apk failed");
					m_device.Status = BusinessStatus.INSTALL_APK_FAILED;
				}
				else
				{
					try
					{
						// Same broadcast as before the check, repeated now that the package is in
						// place.
						AdbCmdRunner.ExecuteAdbCommandNoReturn(AdbCmdRunner.AdbShellCommand(string.Format("am broadcast -a com.evritra.onekeyupdate.action.START_ANALYTICS -n {0}", Content.receiver_name)));
					}
					catch (Exception)
					{
						LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.connect_phone(DeviceInfo device): broadcast intent data failed");
					}
					m_device.Status = BusinessStatus.INSTALL_APK_SUCCESS;
					LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.connect_phone(DeviceInfo device): install apk success");
				}
			}
			// Set after the install branch whatever its outcome, so the install status is replaced
			// before the query starts.
			m_device.Status = BusinessStatus.INITIALIZE_DEVICE_SUCCESS;
			LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.connect_phone(DeviceInfo device): device info initialize success");
			// One query pass; see the loop condition in firmware_query_thread.
			firmware_cnt = 1;
			firmware_query(m_device);
			return 1;
		}

		/// <summary>
		/// Queues the query on the helper; any exception marks the device as having no update
		/// instead of leaving it in the checking state.
		/// </summary>
		public void firmware_query(DeviceInfo device)
		{
			threadHelper.Start(threadHelper.AddTask(delegate
			{
				try
				{
					firmware_query_thread(device);
				}
				catch (Exception arg)
				{
					device.Status = BusinessStatus.HAVE_NOT_UPDATE;
					LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_query: Execute firmware_query_thread Exception", arg);
				}
			}));
		}

		private int firmware_query_thread(DeviceInfo device)
		{
			device.Status = BusinessStatus.CHECK_DEVICE_UPDATE;
			// Runs firmware_cnt passes when it is positive; when it is 0, the second clause lets
			// attempt 0 through once, so both 0 and 1 give a single pass. Each pass overwrites the
			// status of the one before.
			for (int attempt = 0; firmware_cnt > 0 && attempt < firmware_cnt || (attempt == firmware_cnt && firmware_cnt == 0); attempt++)
			{
				string text = get_query_url_text(device);
				LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_query(DeviceInfo device): get_query_url_text execute result: " + text);
				// The plain-text query is tried first; the HTML variant is used only when the
				// first reply cannot be parsed into a firmware element.
				if (!get_firmware_info(device, text))
				{
					text = get_query_url_html(device);
					LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_query(DeviceInfo device): get_query_url_html execute result: " + text);
					get_firmware_info(device, text);
				}
				PrivateDeviceNewVersionInfo(device);
				// A downloadFileSize of 0, which is also what an unparsable size element stores,
				// is read as already up to date; any other size means an update exists.
				if (device.CurrentRom.downloadFileSize == 0)
				{
					device.Status = BusinessStatus.HAVE_NOT_UPDATE;
					LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_query(DeviceInfo device): the device have the latest version ");
				}
				else
				{
					device.Status = BusinessStatus.HAVE_UPDATE;
					LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_query(DeviceInfo device): the device have a new version ");
				}
			}
			return 0;
		}

		/// <summary>
		/// Runs the start step synchronously on the caller's thread, unlike the other public
		/// operations, which queue helper tasks.
		/// </summary>
		public void firmware_download_start(DeviceInfo device, Action<string> callback)
		{
			firmware_download_start_thread(device, callback);
		}

		private void firmware_download_start_thread(DeviceInfo device, Action<string> callback)
		{
			// Exceptions from stopping or starting are logged and swallowed, so the caller learns
			// the outcome only from download status events.
			try
			{
				// The earlier download is stopped only when a different device object asks for a
				// different URL; a different device with the same URL leaves it running.
				if (old_downloadDevice != null && old_downloadDevice != device && !old_downloadDevice.CurrentRom.downloadUrl.Equals(device.CurrentRom.downloadUrl))
				{
					controller.Stop(old_downloadDevice.CurrentRom);
				}
				old_downloadDevice = device;
				controller.Start(device.CurrentRom);
			}
			catch (Exception arg)
			{
				LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_download_start_thread: Download Exception", arg);
			}
		}

		/// <summary>
		/// Stops the device's ROM download on a helper task; exceptions from the controller are
		/// ignored inside the thread method.
		/// </summary>
		public void firmware_download_stop(DeviceInfo device)
		{
			threadHelper.Start(threadHelper.AddTask(delegate
			{
				try
				{
					firmware_download_stop_thread(device);
				}
				catch (Exception arg)
				{
					LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_download_stop: Execute firmware_download_stop_thread Exception", arg);
				}
			}));
		}

		private void firmware_download_stop_thread(DeviceInfo device)
		{
			try
			{
				controller.Stop(device.CurrentRom);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The handle is stored before the task starts, so firmware_transfer_thread can read it
		/// from its first poll on.
		/// </summary>
		public void firmware_transfer(DeviceInfo device)
		{
			firmware_transfer_handle = threadHelper.AddTask(delegate
			{
				try
				{
					firmware_transfer_thread(device);
				}
				catch (Exception arg)
				{
					device.Status = BusinessStatus.ROM_TRANSFER_FAILED;
					LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.firmware_transfer: Execute firmware_transfer_thread Exception", arg);
				}
			});
			threadHelper.Start(firmware_transfer_handle);
		}

		private void firmware_transfer_thread(DeviceInfo device)
		{
			// When the storage check fails, the transfer ends before any push and the device gets
			// its own status.
			if (!DeviceHelper.Instance.check_storage(device))
			{
				device.Status = BusinessStatus.DEVICE_NOT_ENOUGH_SPACE;
				LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_transfer_thread: Device Have Not Enough Space");
				return;
			}
			// The push runs on a separate helper task that sets ROM_TRANSFER_FINISHED once adb
			// returns; meanwhile this thread watches the file grow on the device.
			firmware_realtransfer(device);
			int waits = 0;
			int progress = 0;
			int percent = 0;
			string cmd = string.Empty;
			// Lists update.zip in the current storage path, or in a fixed external path for A3500
			// models, matching where firmware_realtransfer_thread pushes it.
			cmd = ((!device.Device.ModelName.Contains("A3500")) ? string.Format("ls -l {0}/{1}", device.CurrentStorageInfo.path, updateFileName) : string.Format("ls -l {0}/{1}", " /storage/sdcard1", updateFileName));
			while (true)
			{
				// Polling stops when the transfer handle is no longer active or the push task has
				// reported ROM_TRANSFER_FINISHED.
				if (firmware_transfer_handle.active && device.Status != BusinessStatus.ROM_TRANSFER_FINISHED)
				{
					waits = 0;
					// Waits about one second between listings in 10 ms steps, so a deactivated
					// handle cuts the wait short.
					while (firmware_transfer_handle.active && waits++ < 100)
					{
						Thread.Sleep(10);
					}
					string text = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.AdbShellCommand(cmd), true).Trim().ToLower();
					// Splits on runs of spaces; the fourth field is taken as the file's current
					// size in bytes.
					string[] fields = Regex.Split(text, " +");
					if (!text.Contains("no such") && fields.Length > 3)
					{
						// Example: 52428800 bytes on the device against a downloadFileSize of
						// 104857600 gives 50. Only increases fire ProgressChanged, so a listing
						// that shows fewer bytes never moves progress back.
						percent = (int)(long.Parse(fields[3]) * 100 / device.CurrentRom.downloadFileSize);
						if (percent > progress)
						{
							progress = percent;
							device.FireProgressChanged(progress);
						}
					}
					continue;
				}
				break;
			}
			LogHelper.LogInstance.Info($"evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_transfer_thread: Rom Transfer Progress {progress.ToString()}");
			// Success requires that some listing during polling showed the full size, that is 100
			// percent or more.
			if (progress < 100)
			{
				device.Status = BusinessStatus.ROM_TRANSFER_FAILED;
			}
			else
			{
				device.Status = BusinessStatus.READY_FOR_UPDATE;
			}
		}

		/// <summary>
		/// Works through each helper package in Content.signed_apk while the update handle is
		/// active. Each package is reinstalled, then the device is asked through an exchange file
		/// whether it supports online update. The online path returns as soon as it has a result;
		/// the offline path sets err. The final status comes from err unless the online path
		/// returned.
		/// </summary>
		private void firmware_update_thread(DeviceInfo device)
		{
			LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device Update Start");
			device.Status = BusinessStatus.PHONE_UPDATE_BEGIN;
			err = true;
			bool tryNext = true;
			// A failed install breaks out with err still true, so the device is reported as
			// failed. After an offline attempt the loop moves on to the next package, and err
			// reflects the last one tried.
			for (int i = 0; i < Content.signed_apk.Length && firmware_update_handle.active; i++)
			{
				// Uninstalled first so each package goes on as a new install; here an
				// already-exists message counts as failure, unlike in connect.
				AdbCmdRunner.ExecuteAdbCommandNoReturn(new AdbCommand("uninstall com.evritra.onekeyupdate"));
				LogHelper.LogInstance.Info($"evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Install '{Content.signed_apk[i]}'");
				string text = AdbCmdRunner.ExecuteAdbCommand(new AdbCommand($"install \"{Content.signed_apk[i]}\""), true);
				text = text.Trim().ToLower();
				if (text.Length == 0 || text.Contains("fail") || text.Contains("can't") || text.Contains("error"))
				{
					LogHelper.LogInstance.Info($"evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Install '{Content.signed_apk[i]}' Failed");
					break;
				}
				else
				{
					// The exchange file is removed before each query so that an earlier answer
					// cannot be read as the reply to this broadcast.
					clear_exchange_info();
					AdbCmdRunner.ExecuteAdbCommandNoReturn(AdbCmdRunner.AdbShellCommand($"am broadcast -a {Content.intent_check_online_update_support} -n {Content.receiver_name}"));
					// Gives the receiver one second to write its answer before the file is read.
					Thread.Sleep(1000);
					text = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.AdbShellCommand($"cat {Content.exchange_file_name}"), true);
					text = text.Trim().ToLower();
					// Only an exact 'support_online' answer selects the online path; anything
					// else, including a missing file, falls through to the offline path.
					if (text.Equals("support_online"))
					{
						LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device Support Online Update");
						LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device Online Update Start");
						clear_exchange_info();
						// Earlier result files are removed so that get_ota_update_result cannot
						// return a code from a previous run.
						clear_ota_update_result();
						AdbCmdRunner.ExecuteAdbCommandNoReturn(AdbCmdRunner.AdbShellCommand($"am broadcast -n {Content.receiver_name} -a com.evritra.onekeyupdate.action.START_UPDATE --es phypath {device.CurrentStorageInfo.path} --es inspath {device.CurrentStorageInfo.inst}"));
						int progress = -1;
						int lastProgress = -1;
						int result = 0;
						Thread.Sleep(1000);
						// Polls every 1.5 s and fires progress on every change, including -1 when
						// the property is empty, until a result file yields a code of 0 or more or
						// the handle goes inactive.
						while (firmware_update_handle.active)
						{
							progress = get_ota_update_progress();
							result = get_ota_update_result();
							if (progress != lastProgress)
							{
								lastProgress = progress;
								device.FireProgressChanged(lastProgress);
							}
							if (result >= 0)
							{
								break;
							}
							Thread.Sleep(1500);
						}
						// A code of 0 is success; any other value, including the -1 left when the
						// handle went inactive, is failure.
						if (result == 0)
						{
							LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device Support Online Update Success");
							device.Status = BusinessStatus.PHONE_UPDATE_SUCCESS;
						}
						else
						{
							LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device Support Online Update Failed");
							device.Status = BusinessStatus.PHONE_UPDATE_FAILED;
						}
						return;
					}
					LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device UnSupport Online Update");
					LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device Outline Update Start");
					clear_exchange_info();
					AdbCmdRunner.ExecuteAdbCommandNoReturn(AdbCmdRunner.AdbShellCommand($"am broadcast -n {Content.receiver_name} -a com.evritra.onekeyupdate.action.START_UPDATE --es phypath {device.CurrentStorageInfo.path} --es inspath {device.CurrentStorageInfo.inst}"));
					LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Check Update Result Start");
					tryNext = true;
					// Up to 1000 reads, each preceded by a 10 ms sleep and bounded by a 1.5 s adb
					// timeout.
					int checks = 1000;
					while (firmware_update_handle.active && checks > 0)
					{
						Thread.Sleep(10);
						checks--;
						text = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.AdbShellCommand($"cat {Content.exchange_file_name}").WithTimeout(1500), true);
						LogHelper.LogInstance.Info($"evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread Result Data: {text}");
						text = text.Trim().ToLower();
						// Outcomes of one read: a missing file or the exact text 'error' means try
						// the next package; empty output or a device-not-found message means the
						// update went ahead; any other text keeps polling.
						if (!text.Contains("no such"))
						{
							if (text.Equals("error"))
							{
								if (i >= Content.signed_apk.Length)
								{
									break;
								}
								tryNext = true;
								break;
							}
							if (!text.Contains("error: device not found") && !string.IsNullOrEmpty(text))
							{
								continue;
							}
							tryNext = false;
						}
						else
						{
							tryNext = true;
						}
						break;
					}
					LogHelper.LogInstance.Info("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Check Update Result End");
					LogHelper.LogInstance.Info($"evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device Outline Update [try next: {tryNext}]");
					// When the reads run out or the handle goes inactive mid-poll, tryNext is
					// still true from before the loop, so the attempt counts as failed.
					err = tryNext;
					LogHelper.LogInstance.Info($"evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device Outline Update [err: {err}]");
				}
			}
			if (err)
			{
				device.Status = BusinessStatus.PHONE_UPDATE_FAILED;
			}
			else
			{
				device.Status = BusinessStatus.PHONE_UPDATE_SUCCESS;
			}
			LogHelper.LogInstance.Info($"evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.firmware_update_thread: Device Outline Update Finished: {device.Status.ToString()}");
		}

		/// <summary>
		/// Drops the session device, so CurrentDevice returns null until the next connect_phone,
		/// then stops the helper's tasks.
		/// </summary>
		public void StopAllThread()
		{
			m_device = null;
			if (threadHelper != null)
			{
				threadHelper.Stop();
			}
		}

		/// <summary>
		/// Stops the helper, then releases the controller, helper and handles; any later call that
		/// schedules a task or uses the controller would dereference null.
		/// </summary>
		public void Dispose()
		{
			if (threadHelper != null)
			{
				threadHelper.Stop();
			}
			controller = null;
			threadHelper = null;
			firmware_update_handle = null;
			firmware_transfer_handle = null;
		}

		/// <summary>
		/// True only when the 'pm path' output contains both 'package:' and the lowercased package
		/// name; null output counts as not installed.
		/// </summary>
		private bool is_apk_installed(string pkg_name)
		{
			string text = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.AdbShellCommand($"pm path {pkg_name.ToLower()}"), false);
			if (text != null)
			{
				text = text.Trim();
				if (text.Contains("package:") && text.Contains(pkg_name.ToLower()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same query as get_query_url_text but with the HTML action. Model and version go through
		/// ConvertSpecialStr before URL encoding, the ID is only URL-encoded, and the locale is
		/// fixed.
		/// </summary>
		private string get_query_url_html(DeviceInfo device)
		{
			return $"http://fus.firmware.example/firmware/3.1/updateservlet?action=querynewfirmwarehtml&devicemodel={StaticHelper.url_encode(StaticHelper.ConvertSpecialStr(device.ModelName))}&curfirmwarever={StaticHelper.url_encode(StaticHelper.ConvertSpecialStr(device.Version))}&deviceid={StaticHelper.url_encode(device.ID)}&locale=zh";
		}

		/// <summary>
		/// Query URL for the plain-text action, which firmware_query_thread tries first.
		/// </summary>
		private string get_query_url_text(DeviceInfo device)
		{
			return $"http://fus.firmware.example/firmware/3.1/updateservlet?action=querynewfirmware&devicemodel={StaticHelper.url_encode(StaticHelper.ConvertSpecialStr(device.ModelName))}&curfirmwarever={StaticHelper.url_encode(StaticHelper.ConvertSpecialStr(device.Version))}&deviceid={StaticHelper.url_encode(device.ID)}&locale=zh";
		}

		/// <summary>
		/// Fetches the URL as XML and copies the children of firmwareupdate/firmware into
		/// device.CurrentRom by element name. Returns false when either element is missing or on
		/// any exception. Unknown elements are ignored, and elements absent from the reply leave
		/// earlier values in place.
		/// </summary>
		private bool get_firmware_info(DeviceInfo device, string url)
		{
			try
			{
				System.Xml.XmlNode xmlNode = StaticHelper.get_xmldocument(url).SelectSingleNode("firmwareupdate");
				if (xmlNode == null)
				{
					return false;
				}
				System.Xml.XmlNode xmlNode2 = xmlNode.SelectSingleNode("firmware");
				if (xmlNode2 == null)
				{
					return false;
				}
				foreach (System.Xml.XmlNode childNode in xmlNode2.ChildNodes)
				{
					switch (childNode.Name)
					{
					case "name":
						device.CurrentRom.NewVersionName = childNode.InnerText;
						break;
					case "object_to_name":
						device.CurrentRom.object_to_name = childNode.InnerText;
						break;
					case "desc_en":
						device.CurrentRom.desc_cn = childNode.InnerText;
						break;
					case "desc_url":
						device.CurrentRom.desc_url = childNode.InnerText;
						break;
					case "md5":
						device.CurrentRom.downloadMD5 = childNode.InnerText;
						break;
					case "size":
					{
						// Numeric elements use TryParse, so unparsable text stores 0; a stored
						// size of 0 then reads as no update.
						long result = 0L;
						long.TryParse(childNode.InnerText, out result);
						device.CurrentRom.downloadFileSize = result;
						break;
					}
					case "level":
					{
						int result3 = 0;
						int.TryParse(childNode.InnerText, out result3);
						device.CurrentRom.downloadLevel = result3;
						break;
					}
					case "needbackup":
					{
						int result2 = 0;
						int.TryParse(childNode.InnerText, out result2);
						device.CurrentRom.needbackup = result2;
						break;
					}
					case "downloadurl":
						device.CurrentRom.downloadUrl = childNode.InnerText;
						// The local file name is taken from the URL; when the download completes,
						// that file is renamed to update.zip.
						device.CurrentRom.downloadFileName = StaticHelper.FileNameAnalysis(childNode.InnerText);
						break;
					}
				}
			}
			catch (Exception arg)
			{
				LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.FlashOperate.get_firmware_info: Exception", arg);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Started from firmware_transfer_thread so that the push and the progress polling run at
		/// the same time.
		/// </summary>
		private void firmware_realtransfer(DeviceInfo device)
		{
			threadHelper.Start(threadHelper.AddTask(delegate
			{
				firmware_realtransfer_thread(device);
			}));
		}

		private void firmware_realtransfer_thread(DeviceInfo device)
		{
			device.Status = BusinessStatus.ROM_TRANSFER_START;
			string text = string.Empty;
			text = ((!device.Device.ModelName.Contains("A3500")) ? $" push \"{StaticHelper.GetPath("downloads\\update.zip")}\" {device.CurrentStorageInfo.path}/update.zip" : $" push \"{StaticHelper.GetPath("downloads\\update.zip")}\" /storage/sdcard1/update.zip");
			AdbCmdRunner.ExecuteAdbCommandNoReturn(new AdbCommand(text));
			Thread.Sleep(1000);
			device.Status = BusinessStatus.ROM_TRANSFER_FINISHED;
		}

		private void clear_exchange_info()
		{
			// Removes the exchange file; called before each broadcast whose reply is read from
			// that file.
			AdbCmdRunner.ExecuteAdbCommandNoReturn(AdbCmdRunner.AdbShellCommand($"rm {Content.exchange_file_name}"));
		}

		private void clear_ota_update_result()
		{
			for (int i = 0; i < Content.ota_update_result_files.Length; i++)
			{
				AdbCmdRunner.ExecuteAdbCommandNoReturn(AdbCmdRunner.AdbShellCommand($"rm {Content.ota_update_result_files[i]}"));
			}
		}

		/// <summary>
		/// Reads the recovery progress property as a fraction and scales it: '0.45' becomes 45.
		/// Empty output returns -1, and unparsable text returns 0.
		/// </summary>
		private int get_ota_update_progress()
		{
			string text = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.AdbShellCommand("getprop sys.recovery.progress"), true);
			float result = 0f;
			text = text.Trim();
			if (text.Length == 0)
			{
				return -1;
			}
			float.TryParse(text, out result);
			result *= 100f;
			return (int)result;
		}

		/// <summary>
		/// Returns the content of the first result file that contains none of 'no such', 'error' or
		/// 'fail', parsed as an int (unparsable text gives 0). Returns -1 when no file qualifies,
		/// which the online loop treats as still running.
		/// </summary>
		private int get_ota_update_result()
		{
			int result = -1;
			for (int i = 0; i < Content.ota_update_result_files.Length; i++)
			{
				string text = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.AdbShellCommand($"cat {Content.ota_update_result_files[i]}"), true);
				text = text.Trim().ToLower();
				if (!text.Contains("no such") && !text.Contains("error") && !text.Contains("fail"))
				{
					int.TryParse(text, out result);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// On completion, renames the downloaded file to update.zip in the same folder, then calls
		/// each subscriber separately, so one handler's exception is logged without stopping the
		/// rest.
		/// </summary>
		private void FireDownloadStatusChanged(AbstractDownloadInfo info)
		{
			LogHelper.LogInstance.Info($"evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.FireDownloadStatusChanged: {info.downloadStatus}");
			if (info.downloadStatus == DownloadStatus.DownloadCompleted)
			{
				StaticHelper.Rename(Path.Combine(info.saveLocalPath, info.downloadFileName), Path.Combine(info.saveLocalPath, updateFileName));
			}
			if (this.OnDownloadStatusChanged != null)
			{
				Delegate[] invocationList = this.OnDownloadStatusChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					EventDownloadStatusChanged eventDownloadStatusChanged = (EventDownloadStatusChanged)invocationList[i];
					try
					{
						eventDownloadStatusChanged(info);
					}
					catch (Exception arg)
					{
						LogHelper.LogInstance.Error("evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.FireDownloadStatusChanged: Exception", arg);
					}
				}
			}
		}

		/// <summary>
		/// Forwards an already-existing task to subscribers directly, without the rename or the
		/// per-handler exception handling.
		/// </summary>
		private void FireExistedDownloadTask(AbstractDownloadInfo info)
		{
			LogHelper.LogInstance.Info($"evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.FireExistedDownloadTask: DownloadFileName {info.downloadFileName}");
			this.OnDownloadStatusChanged?.Invoke(info);
		}

		/// <summary>
		/// Writes the device's identity, battery level and both storage infos to the log; both
		/// storage info objects are read, so both must be set.
		/// </summary>
		private void PrivateDeviceInfo(DeviceInfo device)
		{
			LogHelper.LogInstance.Info("*****************evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.DeviceInfo: Start*********************");
			LogHelper.LogInstance.Info("*   ModelName:   " + device.ModelName + "     *");
			LogHelper.LogInstance.Info("*   IMEI:   " + device.Device.IMEI1 + "     *");
			LogHelper.LogInstance.Info("*   ID:   " + device.ID + "     *");
			LogHelper.LogInstance.Info("*   Version:   " + device.Version + "     *");
			LogHelper.LogInstance.Info(string.Concat("*   BatteryQuantityPercentage:   ", device.Device.BatteryQuantityPercentage, "     *"));
			LogHelper.LogInstance.Info("*   ********InternalStorageInfo Start********");
			LogHelper.LogInstance.Info("*   *path:   " + device.InternalStorageInfo.path + "*     *");
			LogHelper.LogInstance.Info("*   *partition:   " + device.InternalStorageInfo.partition + "     *");
			LogHelper.LogInstance.Info("*   *inst:   " + device.InternalStorageInfo.inst + "*     *");
			LogHelper.LogInstance.Info("*   *total:   " + device.InternalStorageInfo.total + "*     *");
			LogHelper.LogInstance.Info("*   *used:   " + device.InternalStorageInfo.used + "*     *");
			LogHelper.LogInstance.Info("*   *free:   " + device.InternalStorageInfo.free + "*     *");
			LogHelper.LogInstance.Info("*   *percent:   " + device.InternalStorageInfo.percent.ToString() + "*     *");
			LogHelper.LogInstance.Info("*   ********InternalStorageInfo End********");
			LogHelper.LogInstance.Info("*   ********ExternalStorageInfo Start********");
			LogHelper.LogInstance.Info("*   *path:   " + device.ExternalStorageInfo.path + "*     *");
			LogHelper.LogInstance.Info("*   *partition:   " + device.ExternalStorageInfo.partition + "     *");
			LogHelper.LogInstance.Info("*   *inst:   " + device.ExternalStorageInfo.inst + "*     *");
			LogHelper.LogInstance.Info("*   *total:   " + device.ExternalStorageInfo.total + "*     *");
			LogHelper.LogInstance.Info("*   *used:   " + device.ExternalStorageInfo.used + "*     *");
			LogHelper.LogInstance.Info("*   *free:   " + device.ExternalStorageInfo.free + "*     *");
			LogHelper.LogInstance.Info("*   *percent:   " + device.ExternalStorageInfo.percent.ToString() + "*     *");
			LogHelper.LogInstance.Info("*   ********ExternalStorageInfo End********");
			LogHelper.LogInstance.Info("*   TotalExternalStorage:   " + device.Device.TotalExternalStorage.ToString("F0") + "     *");
			LogHelper.LogInstance.Info("*   FreeExternalStorage:   " + device.Device.FreeExternalStorage.ToString("F0") + "     *");
			LogHelper.LogInstance.Info("*   TotalInternalStorage:   " + device.Device.TotalInternalStorage.ToString("F0") + "     *");
			LogHelper.LogInstance.Info("*   FreeInternalStorage:   " + device.Device.FreeInternalStorage.ToString("F0") + "     *");
			LogHelper.LogInstance.Info("*****************evritra.mivenor.service.evrirex.vibeflash.Business.FlashOperate.DeviceInfo: End*********************");
		}

		/// <summary>
		/// Logs the ROM fields filled in by get_firmware_info after each query pass.
		/// </summary>
		private void PrivateDeviceNewVersionInfo(DeviceInfo device)
		{
			LogHelper.LogInstance.Info("*************evritra.mivenor.service.evrirex.vibeflash.Business PrintDeviecLog Start*************");
			LogHelper.LogInstance.Info($"*  downloadFileName: {device.CurrentRom.downloadFileName}  *");
			LogHelper.LogInstance.Info($"*  object_to_name: {device.CurrentRom.object_to_name}  *");
			LogHelper.LogInstance.Info($"*  desc_cn: {device.CurrentRom.desc_cn}  *");
			LogHelper.LogInstance.Info($"*  desc_url: {device.CurrentRom.desc_url}  *");
			LogHelper.LogInstance.Info($"*  downloadMD5: {device.CurrentRom.downloadMD5}  *");
			LogHelper.LogInstance.Info($"*  downloadFileSize: {device.CurrentRom.downloadFileSize.ToString()}  *");
			LogHelper.LogInstance.Info($"*  downloadLevel: {device.CurrentRom.downloadLevel.ToString()}  *");
			LogHelper.LogInstance.Info($"*  downloadUrl: {device.CurrentRom.downloadUrl}  *");
			LogHelper.LogInstance.Info("*************evritra.mivenor.service.evrirex.vibeflash.Business PrintDeviecLog End*************");
		}
	}
}
