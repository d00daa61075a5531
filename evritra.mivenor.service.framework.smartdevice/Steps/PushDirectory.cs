using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.services.Device;
using System.IO;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class PushDirectory : BaseStep
    {
        private string TAG => GetType().FullName;

        public override void Run()
        {
            Device device = Recipe.Info.Args.Device;
            string deviceID = string.Empty;
            // A missing device leaves an empty ID for PushFile.
            if (device != null)
            {
                deviceID = device.ID;
            }

            string sourcePath = Info.Args.LocalPath;
            // A leading "$" marks a cache key. For example, "$pkgDir" reads Cache["pkgDir"] as the
            // real folder.
            if (sourcePath.StartsWith("$"))
            {
                string key = sourcePath.Substring(1);
                sourcePath = Cache[key];
            }
            string devicePath = Info.Args.DevicePath;
            // Subfolders are searched too, but each zip lands directly in devicePath by file name
            // alone. Same-named zips from different subfolders therefore target one device path.
            // The device path is joined with "/", whatever the host's separator.
            foreach (string file in Directory.GetFiles(sourcePath, "*.zip", SearchOption.AllDirectories))
            {
                string fileName = Path.GetFileName(file);
                Smart.DeviceOperator.PushFile(deviceID, file, devicePath.TrimEnd('/') + "/" + fileName);
            }

            // Passed is recorded even when no zip was found.
            Log.AddResult(Name, Result.Passed);
        }
    }
}
