/*
 * Tests device discovery and status tracking against a per-test stub phone folder: AdbOperator
 * lists devices through the stub adb program, AdbDevice snapshots feed AndroidDevice properties,
 * and DeviceManager turns ADB scan events into DeviceStatusChanged events. Each test opens a
 * StubPhone first, because its constructor points STUB_PHONE and AdbCmdRunner.RunPath at the new
 * folder and the adb stub. Writing files into that folder during a test changes what the next scan
 * reports. Device.Instance is shared across the process, so tests reset its status, lock flag and
 * ID wherever they depend on them.
 */
using System.Collections.Generic;
using evritra.mivenor.service.framework.devicelistener.AdbAdptor;
using evritra.mivenor.service.framework.devicemgt.DeviceListener;
using evritra.mivenor.service.framework.devicemgt.DeviceOperator;
using evritra.mivenor.service.framework.services.Device;
using Xunit;
using DeviceManager = evritra.mivenor.service.framework.services.DeviceManager;

namespace tests
{
    /// <summary>
    /// The "phone" collection, shared with RecipeTests, stops these tests from running alongside
    /// others that rewrite STUB_PHONE, AdbCmdRunner.RunPath and Device.Instance.
    /// </summary>
    [Collection("phone")]
    public class DeviceManagerTests
    {
        [Fact]
        public void AdbListsThePhoneWithItsState()
        {
            using (StubPhone phone = new StubPhone())
            {
                // The default StubPhone is in "adb" mode with serial EVR0000001, so exactly one
                // online device is expected; the expected model uses an underscore, unlike the
                // ro.product.model prop "EVR X1" that AndroidDevice reads later.
                List<DeviceDataEx> devices = new AdbOperator().FindAdbDevices();
                Assert.Single(devices);
                Assert.Equal("EVR0000001", devices[0].Serial);
                Assert.Equal("EVR_X1", devices[0].Model);
                Assert.Equal(DeviceStateEx.Online, devices[0].State);

                // Each FindAdbDevices call on a fresh AdbOperator is expected to reread the phone,
                // so rewriting the state file between scans changes the reported state.
                phone.Write("state", "unauthorized");
                Assert.Equal(DeviceStateEx.Unauthorized, new AdbOperator().FindAdbDevices()[0].State);

                // With mode "none" the stub is expected to report no device at all, so the list is
                // empty rather than holding an offline entry.
                phone.Write("mode", "none");
                Assert.Empty(new AdbOperator().FindAdbDevices());
            }
        }

        [Fact]
        public void AndroidDeviceReadsTheSnapshot()
        {
            using (new StubPhone())
            {
                // TakeSnapShot fills Properties from the stub phone, and Initialize takes them by
                // ref to set the AndroidDevice fields asserted below.
                AdbDevice snapshot = new AdbDevice();
                snapshot.TakeSnapShot();
                AndroidDevice device = new AndroidDevice();
                device.Initialize(ref snapshot.Properties);

                // The expected model, OTA model and ROM version are the ro.product.model,
                // ro.product.ota.model and ro.build.version.incremental values in the props file;
                // IMEI matches the imei file, not imei2.
                Assert.Equal("EVR X1", device.ModelName);
                Assert.Equal("EVRX1_ROW", device.OtaModel);
                Assert.Equal("evritra", device.Brand);
                Assert.Equal("862000000000011", device.IMEI);
                Assert.Equal("07", device.HWCode);
                Assert.Equal("GSM", device.Operator);
                Assert.Equal("X1_S100", device.RomVersion);
                // Storage sizes come from the "12.5G" total and "9.3G" free columns of the storage
                // file, scaled by 1024³ in float: 12.5 × 1073741824 = 13421772800 bytes.
                Assert.Equal((long)(12.5f * 1024 * 1024 * 1024), device.TotalInternalStorage);
                Assert.Equal((long)(9.3f * 1024 * 1024 * 1024), device.FreeInternalStorage);
            }
        }

        [Fact]
        public void ScanResultsBecomeStatusChanges()
        {
            using (new StubPhone())
            {
                // Starting the shared singleton offline makes the first online report count as a
                // change.
                Device.Instance.CurrentStatus = DeviceStatus.WM_DEVICE_OFFLINE;
                DeviceManager manager = new DeviceManager();
                List<DeviceEventHandlerArgs> changes = new List<DeviceEventHandlerArgs>();
                manager.DeviceStatusChanged += (sender, e) => changes.Add(e);
                // One DeviceDataEx is reused, and its State is changed before each event to mimic
                // successive scans of the same serial.
                DeviceDataEx data = new DeviceDataEx(new SharpAdbClient.DeviceData { Serial = "EVR0000001" });

                data.State = DeviceStateEx.Unauthorized;
                manager.OnAdbDeviceStatusChanged(null, new DeviceArgs(ConnectionSourceFlag.ADB_Client, data));
                // An unauthorized phone raises no status event, yet the manager still records its
                // serial as the current device ID.
                Assert.Empty(changes);
                Assert.Equal("EVR0000001", manager.CurrentDevice.ID);

                data.State = DeviceStateEx.Online;
                manager.OnAdbDeviceStatusChanged(null, new DeviceArgs(ConnectionSourceFlag.ADB_Client, data));
                // The second identical online report is a duplicate; Assert.Single expects it to
                // raise no second event.
                manager.OnAdbDeviceStatusChanged(null, new DeviceArgs(ConnectionSourceFlag.ADB_Client, data));
                Assert.Single(changes);
                Assert.Equal(DeviceStatus.WM_DEVICE_ONLINE, changes[0].CurrentStatus);
                // Going online builds the AndroidDevice from the stub props, adds the serial to
                // ConnectedDevices and makes GetConnectDeviceInfo report online.
                Assert.Equal("EVR X1", changes[0].CurrentDevice.AndroidDevice.ModelName);
                Assert.Equal(DeviceStatus.WM_DEVICE_ONLINE, manager.GetConnectDeviceInfo().Status);
                Assert.Equal(new[] { "EVR0000001" }, manager.DeviceConnectionManager.ConnectedDevices);

                data.State = DeviceStateEx.Offline;
                manager.OnAdbDeviceStatusChanged(null, new DeviceArgs(ConnectionSourceFlag.ADB_Client, data));
                Assert.Equal(DeviceStatus.WM_DEVICE_OFFLINE, changes[1].CurrentStatus);
                // Going offline clears AndroidDevice and the connected list, so
                // GetConnectDeviceInfo returns null.
                Assert.Null(manager.CurrentDevice.AndroidDevice);
                Assert.Empty(manager.DeviceConnectionManager.ConnectedDevices);
                Assert.Null(manager.GetConnectDeviceInfo());
            }
        }

        [Fact]
        public void APhoneThatLeavesTakesItsIdUnlessARecipeHoldsIt()
        {
            using (new StubPhone())
            {
                DeviceManager manager = new DeviceManager();
                DeviceDataEx data = new DeviceDataEx(new SharpAdbClient.DeviceData { Serial = "EVR0000001" });
                try
                {
                    // The unlocked pass runs first and expects the offline report to clear ID; the
                    // locked pass then expects IsLockedForBusiness to keep the ID after the phone
                    // leaves.
                    foreach (bool locked in new[] { false, true })
                    {
                        manager.CurrentDevice.IsLockedForBusiness = locked;
                        data.State = DeviceStateEx.Online;
                        manager.OnAdbDeviceStatusChanged(null, new DeviceArgs(ConnectionSourceFlag.ADB_Client, data));
                        data.State = DeviceStateEx.Offline;
                        manager.OnAdbDeviceStatusChanged(null, new DeviceArgs(ConnectionSourceFlag.ADB_Client, data));
                        Assert.Equal(locked ? "EVR0000001" : null, manager.CurrentDevice.ID);
                    }
                }
                finally
                {
                    // Resets the shared singleton even when an assertion above throws, so later
                    // tests in the collection start unlocked and with no ID.
                    manager.CurrentDevice.IsLockedForBusiness = false;
                    manager.CurrentDevice.ID = null;
                }
            }
        }
    }
}
