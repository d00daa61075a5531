using System.Globalization;
using evritra.mivenor.service.framework.devicelistener.AdbAdptor;
using Xunit;

namespace tests
{
    /// <summary>
    /// The phone collection, together with the disabled test parallelization, keeps these tests
    /// from overlapping on the process-wide STUB_PHONE variable and AdbCmdRunner.RunPath.
    /// </summary>
    [Collection("phone")]
    public class AdbDeviceTests
    {
        [Fact]
        public void SnapshotReadsThePhone()
        {
            using (new StubPhone())
            {
                AdbDevice device = new AdbDevice();
                device.TakeSnapShot();

                Assert.Equal("EVR X1", device.GetProperty("model"));
                Assert.Equal("evritra", device.GetProperty("brand"));
                Assert.Equal("EVR0000001", device.GetProperty("serialno"));
                Assert.Equal("862000000000011", device.GetProperty("device.id"));
                Assert.Equal("862000000000029", device.GetProperty("device.imei2"));
                Assert.Equal("85", device.GetProperty("battery.quantity"));
                Assert.Equal("/sdcard", device.GetProperty("InternalStoragePath"));
                // The expected values repeat the float arithmetic on the "12.5G" row of the
                // default storage file, formatted with no decimals. For example, 12.5 * 1024^3
                // gives "13421772800".
                Assert.Equal((12.5f * 1024 * 1024 * 1024).ToString("F0"), device.GetProperty("TotalInternalStorage"));
                Assert.Equal((3.2f * 1024 * 1024 * 1024).ToString("F0"), device.GetProperty("UsedInternalStorage"));
                Assert.Equal((9.3f * 1024 * 1024 * 1024).ToString("F0"), device.GetProperty("FreeInternalStorage"));
                Assert.Equal("0", device.GetProperty("TotalExternalStorage"));
                Assert.Equal("False", device.GetProperty("DeviceRootStatus"));
            }
        }

        [Fact]
        public void SnapshotWithoutPhoneHasNoIdentity()
        {
            // With no reachable phone the snapshot still completes. It reports null for model, an
            // empty device.id, "-1" for battery and "0" for storage, and it does not throw.
            using (new StubPhone("none"))
            {
                AdbDevice device = new AdbDevice();
                device.TakeSnapShot();

                Assert.Null(device.GetProperty("model"));
                Assert.Equal(string.Empty, device.GetProperty("device.id"));
                Assert.Equal("-1", device.GetProperty("battery.quantity"));
                Assert.Equal("0", device.GetProperty("TotalInternalStorage"));
            }
        }

        [Fact]
        public void BatteryReadsEachLine()
        {
            using (StubPhone phone = new StubPhone())
            {
                // The file holds two level lines (50, then 40), so the battery parse keeps the
                // last value it reads.
                phone.Write("battery", "AC powered: true\nUSB powered: false\nstatus: 2\nhealth: 2\npresent: true\nlevel: 50\nlevel: 40\nscale: 100\nvoltage: 4350\ntemperature: 280\ntechnology: Li-poly\n");
                BatteryInfo info = Battery.GetBatteryInfo();

                Assert.True(info.ACPowerConnecting);
                Assert.False(info.USBPowerConnecting);
                Assert.Equal(BatteryStatus.Charging, info.Status);
                Assert.True(info.Present);
                Assert.Equal(40, info.Level);
                Assert.Equal(4350, info.Voltage);
                Assert.Equal(280, info.Temperature);
                Assert.Equal("Li-poly", info.Technology);

                // The parse must still find "AC powered: true" after the eol setting switches to
                // crlf.
                phone.Write("eol", "crlf");
                Assert.True(Battery.GetBatteryInfo().ACPowerConnecting);
            }
        }

        [Fact]
        public void PropReadsEveryEntryAndKeepsTheFirstOfAKey()
        {
            using (StubPhone phone = new StubPhone())
            {
                // Unlike battery, a repeated property key keeps its first value. A key with an
                // empty value reads back as null.
                phone.Write("props", "ro.product.model=EVR X1\nro.build.date.utc=1500000000\nro.product.model=second\nro.empty=\n");
                Prop prop = new Prop();

                Assert.True(prop.Fetch());
                Assert.Equal("EVR X1", prop.GetProp("ro.product.model"));
                Assert.Equal("1500000000", prop.GetProp("ro.build.date.utc"));
                Assert.Null(prop.GetProp("ro.empty"));
            }
        }

        [Fact]
        public void StorageConvertsUnitsAndReadsTheCard()
        {
            using (StubPhone phone = new StubPhone())
            {
                // The first line is the internal path. Each later row holds a path and sizes with
                // G, M or K suffixes.
                phone.Write("storage", "/storage/emulated/0\n/storage/emulated/0 512M 128.5M 383.5M 4096\n/storage/sdcard1 2G 1G 1024K 4096\n");
                CultureInfo culture = CultureInfo.CurrentCulture;
                StorageInfo info;
                try
                {
                    // The de-DE culture uses a comma as its decimal separator, so "128.5M" parses
                    // correctly only if the conversion ignores the current culture.
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    info = Storage.GetStorageInfo();
                }
                finally
                {
                    // The culture is restored in finally, so a failed call cannot leave de-DE on
                    // the thread for later tests.
                    CultureInfo.CurrentCulture = culture;
                }

                Assert.Equal("/storage/emulated/0", info.InternalStoragePath);
                Assert.Equal(512f * 1024 * 1024, info.InternalStorageTotal);
                Assert.Equal(383.5f * 1024 * 1024, info.InternalStorageFree);
                Assert.Equal(2f * 1024 * 1024 * 1024, info.ExternalStorageTotal);
                // "1024K" covers the K suffix: 1024 * 1024 = 1048576 bytes.
                Assert.Equal(1024f * 1024, info.ExternalStorageFree);
            }
        }
    }
}
