using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using evritra.mivenor.service.common.webservices;
using evritra.mivenor.service.common.webservices.Entity;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.download;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.framework.services.Download;
using evritra.mivenor.service.framework.smartdevice;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Xunit;

namespace tests
{
    /// <summary>
    /// The "web" collection keeps these tests apart from the phone tests, and the assembly-wide
    /// DisableTestParallelization already runs all tests one after another.
    /// </summary>
    [Collection("web")]
    public class WebServiceTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "webapi-" + Guid.NewGuid().ToString("N"));
        private readonly WebApplication standIn;
        private readonly BaseService service = new BaseService();

        public WebServiceTests()
        {
            Directory.CreateDirectory(dir);
            // Binding to port 0 lets the OS choose a free port; the listener is stopped at once so
            // the local API can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string settings = File.ReadAllText(Path.Combine(StubPhone.Root, "evritra.mivenor.service.framework.hostcontroller", "settings.json"));
            File.WriteAllText(Path.Combine(dir, "settings.json"), settings.Replace("127.0.0.1:8470", "127.0.0.1:" + port));
            // Configurations is static, so this path holds for every later GetConfig call until
            // the next test sets it again.
            Configurations.FilePath = Path.Combine(dir, "settings.json");
            standIn = webapi.StandIn.Start(port, Path.Combine(StubPhone.Root, "stubs", "webapi", "catalogue.json"), Path.Combine(dir, "uploads.jsonl"));
        }

        public void Dispose()
        {
            standIn.StopAsync().Wait();
            Directory.Delete(dir, true);
        }

        private object Call(string key, object parameter)
        {
            string url = Configurations.GetConfig(key);
            // Work receives each parameter with the resolved URL; Do is expected to return null
            // when the service cannot be reached, as StoppedServiceGivesNoAnswer asserts.
            return service.Do(p => service.Work(p, url), parameter);
        }

        private JObject Rom(string carrier)
        {
            // Example: Rom("reteu") asks for resources for model XT1900-1 with carrier reteu, and
            // the catalogue answers with a RomResource named x1_system_reteu.img.
            return (JObject)((JObject)Call("webservice_resources", new Dictionary<string, string> { { "modelName", "XT1900-1" }, { "roCarrier", carrier } }))["RomResource"];
        }

        private static List<DownloadStatus> Download(DownloadManager manager, DownloadInfo info)
        {
            List<DownloadStatus> statuses = new List<DownloadStatus>();
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                EventHandler<RemoteDownloadStatusEventArgs> handler = (sender, e) =>
                {
                    statuses.Add(e.Status);
                    // A fresh download reports Started and then a final status, while
                    // AlreadyFinished arrives alone, so any status other than Started ends the
                    // wait.
                    if (e.Status != DownloadStatus.Started)
                    {
                        done.Set();
                    }
                };
                manager.DownloadStatusChanged += handler;
                manager.DownloadService.AddAuto(info);
                // The test fails if no final status arrives within 30 seconds; the handler is
                // detached afterwards so later downloads on the same manager do not add to this
                // list.
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                manager.DownloadStatusChanged -= handler;
            }
            return statuses;
        }

        [Fact]
        public void ModelsOfABrand()
        {
            JObject answer = (JObject)Call("webservice_rescuemodellist", new Dictionary<string, string> { { "category", "Phone" }, { "brand", "evritra" } });

            // The catalogue's ModelList order is kept: XT1900-1 first, then XT1800-2.
            Assert.Equal(new[] { "XT1900-1", "XT1800-2" }, ((JArray)answer["ModelList"]).Select(m => (string)m["ModelName"]));
        }

        [Fact]
        public void ResourcesFollowTheParameters()
        {
            Assert.Equal("x1_system_reteu.img", (string)Rom("reteu")["Name"]);

            // Without roCarrier the service answers with a question: ParamProperty names the
            // missing parameter and ParamValues lists the accepted carriers.
            JObject question = (JObject)Call("webservice_resources", new Dictionary<string, string> { { "modelName", "XT1900-1" } });
            Assert.Equal("roCarrier", (string)question["ParamProperty"]["PropertyValue"]);
            Assert.Equal(new[] { "retus", "reteu" }, question["ParamValues"].Values<string>());
        }

        [Fact]
        public void UpdateConfigFitsOnlyItsPhone()
        {
            evritra.mivenor.service.common.webservices.Services.Device service = new evritra.mivenor.service.common.webservices.Services.Device();
            DeviceRequest request = new DeviceRequest { brand = "evritra", modelName = "EVR X1", hwcode = "07", carrier = "GSM" };

            // The request matches the catalogue entry, and changing only hwcode to "08" below
            // makes VibeFlashConfig return null.
            DeviceInfo config = service.VibeFlashConfig(request);
            Assert.Equal("/sdcard", config.PushPath);
            Assert.True(config.PushPathType);
            Assert.Equal("smarttool.apk", config.Resources[0].ResourceName);
            Assert.True(config.Resources[0].NeedSysPermission);

            request.hwcode = "08";
            Assert.Null(service.VibeFlashConfig(request));
        }

        [Fact]
        public void RescueRecipeFlashesTheMatchedFiles()
        {
            using (StubPhone phone = new StubPhone("fastboot"))
            {
                // The sku var makes the phone in fastboot report model XT1900-1, the same model
                // whose resources are requested.
                phone.Write("vars", "sku=XT1900-1\n");
                JObject resources = (JObject)Call("webservice_resources", new Dictionary<string, string> { { "modelName", "XT1900-1" }, { "roCarrier", "retus" } });
                // Uses the shared default folder, because the flashed paths asserted below are
                // expected in DownloadService.DefaultFolder.
                DownloadManager manager = new DownloadManager(DownloadService.DefaultFolder);
                RecipeResources recipeResources = new RecipeResources();
                foreach (string key in new[] { RecipeResources.Rom, RecipeResources.CountryCode })
                {
                    JObject file = (JObject)resources[key == RecipeResources.Rom ? "RomResource" : "CountryCode"];
                    // [^1] takes the last status, which is Finished on a first download or
                    // AlreadyFinished when the default folder already holds the checked file from
                    // an earlier run.
                    Assert.Contains(Download(manager, new DownloadInfo { DownloadUrl = (string)file["URI"], MD5 = (string)file["MD5"] })[^1], new[] { DownloadStatus.Finished, DownloadStatus.AlreadyFinished });
                    // Resources are registered by URI; the flashed paths below show that the
                    // runner resolves them to files in the download folder.
                    recipeResources.AddResource(key, (string)file["URI"]);
                }
                recipeResources.AddResource(RecipeResources.Tool, Path.Combine(StubPhone.Root, "stubs", "fastboot"));
                // Answer = true becomes the reply to every Notify call the recipe makes.
                MessageBoxHelper.Instance.Message = new Prompts { Answer = true };
                Device.Instance.ID = "EVR0000001";

                Assert.True(new UseCaseRunner().Run(UseCase.EVRIREX_Recovery, Device.Instance, (string)resources["RecipeResource"], recipeResources, false));

                string downloads = DownloadService.DefaultFolder;
                // Only system and countrycode are flashed, in that order, with file names from the
                // retus catalogue entry.
                Assert.Equal("flash system " + Path.Combine(downloads, "x1_system_retus.img") + "\nflash countrycode " + Path.Combine(downloads, "countrycode_US.img") + "\n", phone.Read("flashed"));
                // The recipe is expected to leave the stub phone in adb mode.
                Assert.Equal("adb\n", phone.Read("mode"));
            }
        }

        [Fact]
        public void StoppedServiceGivesNoAnswer()
        {
            // Stopping the API first leaves Call nothing to reach.
            standIn.StopAsync().Wait();

            Assert.Null(Call("webservice_rescuemodellist", new Dictionary<string, string> { { "category", "Phone" } }));
        }

        [Fact]
        public void DownloadFinishesThenIsAlreadyThere()
        {
            JObject rom = Rom("retus");
            DownloadManager manager = new DownloadManager(Path.Combine(dir, "downloads"));
            DownloadInfo info = new DownloadInfo { DownloadUrl = (string)rom["URI"], MD5 = (string)rom["MD5"], FileType = "ROM" };

            Assert.Equal(new[] { DownloadStatus.Started, DownloadStatus.Finished }, Download(manager, info));
            // GetFilePath derives the local file from the URL; its content is the image text the
            // catalogue serves for retus.
            Assert.Equal("EVR X1 system image, carrier retus", File.ReadAllText(manager.DownloadService.GetFilePath(info.DownloadUrl)));

            // A second download with the same URL and MD5 finds the finished file and reports only
            // AlreadyFinished.
            Assert.Equal(new[] { DownloadStatus.AlreadyFinished }, Download(manager, info));
        }

        [Fact]
        public void DownloadUnpacksAZip()
        {
            DownloadManager manager = new DownloadManager(Path.Combine(dir, "downloads"));
            string url = Configurations.GetConfig("AppConfig", "WebApiUrl") + "files/x1_ota_S200.zip";

            // Index 1 is the status after Started; with UnZip set, the archive is extracted into a
            // folder named after the zip without its extension.
            Assert.Equal(DownloadStatus.Finished, Download(manager, new DownloadInfo { DownloadUrl = url, UnZip = true })[1]);
            Assert.Equal("X1_S200", File.ReadAllText(Path.Combine(dir, "downloads", "x1_ota_S200", "META-INF", "version")));
        }

        [Fact]
        public void DownloadWithWrongMd5Fails()
        {
            JObject rom = Rom("retus");
            DownloadManager manager = new DownloadManager(Path.Combine(dir, "downloads"));
            // This MD5 is expected not to match the served file, so the download ends in Failed.
            DownloadInfo info = new DownloadInfo { DownloadUrl = (string)rom["URI"], MD5 = "00000000000000000000000000000000" };

            Assert.Equal(new[] { DownloadStatus.Started, DownloadStatus.Failed }, Download(manager, info));
            // A file that fails the MD5 check is not left at its target path.
            Assert.False(File.Exists(manager.DownloadService.GetFilePath(info.DownloadUrl)));
        }
    }
}
