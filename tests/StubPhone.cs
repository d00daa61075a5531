/*
 * Builds a throwaway phone folder for the stub adb and fastboot programs, with one file for each
 * fact they read or write, such as mode, serial, props, battery and storage. The constructor
 * points the process-wide STUB_PHONE variable and AdbCmdRunner.RunPath at it, so only one
 * StubPhone can be in effect at a time. The assembly attribute runs all tests one after another.
 * Tests change the phone by calling Write and check results with Read, and Dispose deletes the
 * folder along with everything written to it.
 */
using System;
using System.IO;
using evritra.mivenor.service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// A phone for the stand-ins stubs/adb and stubs/fastboot: a fresh folder that STUB_PHONE names.
    /// </summary>
    public sealed class StubPhone : IDisposable
    {
        /// <summary>
        /// Resolved once per process by walking up from the test binaries to the folder that holds
        /// evritra.sln.
        /// </summary>
        public static readonly string Root = FindRoot();

        public string Dir { get; private set; }

        public StubPhone(string mode = "adb")
        {
            Dir = Path.Combine(Path.GetTempPath(), "stubphone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // Mode defaults to "adb", RecipeTests passes "fastboot", and tests may rewrite it
            // during a run.
            Write("mode", mode);
            Write("serial", "EVR0000001");
            Write("props", "ro.product.model=EVR X1\nro.product.brand=evritra\ngsm.serial=PNQ07YC1234567890A\nro.product.name=evrx1\nro.product.device=x1\n"
                + "ro.serialno=EVR0000001\nro.hardware=qcom\nro.product.ota.model=EVRX1_ROW\n"
                + "ro.build.version.incremental=X1_S100\nro.build.customer-version=X1_S100_CUST\nro.build.version.release=6.0\n");
            Write("imei", "862000000000011");
            Write("imei2", "862000000000029");
            Write("battery", "AC powered: false\nUSB powered: true\nWireless powered: false\nstatus: 2\nhealth: 2\npresent: true\nlevel: 85\nscale: 100\nvoltage: 4200\ntemperature: 300\ntechnology: Li-ion\n");
            Write("storage", "/sdcard\n/sdcard 12.5G 3.2G 9.3G 4096\n");
            Environment.SetEnvironmentVariable("STUB_PHONE", Dir);
            AdbCmdRunner.RunPath = Path.Combine(Root, "stubs", "adb");
        }

        public void Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(Dir, name), text);
        }

        public string Read(string name)
        {
            string path = Path.Combine(Dir, name);
            // A missing file reads as empty, so a test can check that nothing was flashed even
            // when the file was never created.
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }

        private static string FindRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            // If no ancestor holds evritra.sln, dir.Parent becomes null at the filesystem root and
            // the next check throws NullReferenceException.
            while (!File.Exists(Path.Combine(dir.FullName, "evritra.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
