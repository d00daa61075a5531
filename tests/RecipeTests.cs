/*
 * Runs JSON recipes through UseCaseRunner against a stub phone in fastboot mode, then checks both
 * the files left in the phone folder and the messages the runner emits. xUnit builds a new
 * instance for each test. Its constructor sets Device.Instance.ID, registers a Handler with
 * MessageHandlerHelper and installs a fresh Prompts as the message box. Dispose removes the
 * handler and deletes the phone folder. Run always passes the stubs/fastboot path as the Tool
 * resource, and FlashRecipe builds one FastbootShell step per command. Handler records every
 * tagged message, and Last returns the newest one with a given tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.framework.smartdevice;
using Xunit;

namespace tests
{
    /// <summary>
    /// Shares the "phone" collection with DeviceManagerTests because both rewrite the process-wide
    /// STUB_PHONE, AdbCmdRunner.RunPath and Device.Instance.
    /// </summary>
    [Collection("phone")]
    public class RecipeTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so STUB_PHONE and
        /// AdbCmdRunner.RunPath already point at this phone when the body below runs.
        /// </summary>
        private readonly StubPhone phone = new StubPhone("fastboot");
        private readonly Handler handler = new Handler();
        private readonly Prompts prompts = new Prompts();

        public RecipeTests()
        {
            // Matches the serial that StubPhone writes into its serial file.
            Device.Instance.ID = "EVR0000001";
            // Paired with Remove in Dispose, so this instance's handler stops collecting once its
            // test ends.
            MessageHandlerHelper.Instance.Add(handler);
            // RunRefusesWhatItCannotStart reads the recorded titles and contents by index from 0,
            // so each test needs a new Prompts.
            MessageBoxHelper.Instance.Message = prompts;
        }

        public void Dispose()
        {
            MessageHandlerHelper.Instance.Remove(handler);
            phone.Dispose();
        }

        private bool Run(UseCase useCase, Device device, string recipe)
        {
            RecipeResources resources = new RecipeResources();
            resources.AddResource(RecipeResources.Tool, Path.Combine(StubPhone.Root, "stubs", "fastboot"));
            // The returned bool only says whether the run started; whether the steps passed is
            // read from the last "step" message, as FailedPartitionEndsTheRun shows.
            return new UseCaseRunner().Run(useCase, device, recipe, resources, false);
        }

        private static string FlashRecipe(params string[] commands)
        {
            List<string> steps = new List<string>();
            foreach (string command in commands)
            {
                // Each command is also used as the step name, with a 10000 timeout; for example,
                // "erase userdata" becomes {"Name":"erase
                // userdata","Step":"FastbootShell","Args":{"Command":"erase
                // userdata","Timeout":10000}}.
                steps.Add("{\"Name\":\"" + command + "\",\"Step\":\"FastbootShell\",\"Args\":{\"Command\":\"" + command + "\",\"Timeout\":10000}}");
            }
            // These recipes all declare the EVRIREX_Recovery use case, which matches the UseCase
            // the callers pass to Run.
            return "{\"Name\":\"flash\",\"UseCase\":\"EVRIREX_Recovery\",\"Steps\":[" + string.Join(",", steps) + "]}";
        }

        [Fact]
        public void ReadRecipeReportsThePhoneAsData()
        {
            // The assertions below show how ReadPropertiesInFastboot renames the fastboot vars:
            // sku becomes modelName, version-baseband becomes fsgVersion, ro.build.version.qcom
            // becomes softwareVersion, and dualsim=true becomes simCount "Dual".
            phone.Write("vars", "sku=XT1900-1\nro.build.fingerprint=evritra/x1/x1:9/PPS29/42:user/release-keys\nro.carrier=retus\n"
                + "version-baseband=M8996_1.2 X1_S100\nimei=862000000000011\nro.build.version.full=Blur_Version.29.11.X1\n"
                + "ro.build.version.qcom=X1_S100\ndualsim=true\nserialno=EVR0000001\n");
            string recipe = "{\"Name\":\"read\",\"UseCase\":\"EVRIREX_Read_Fastboot\",\"Steps\":[{\"Name\":\"Read\",\"Step\":\"ReadPropertiesInFastboot\",\"Args\":{}}]}";

            Assert.True(Run(UseCase.EVRIREX_Read_Fastboot, Device.Instance, recipe));

            // The last "data" message carries the read properties as a SortedList in its Message.
            SortedList<string, string> data = (SortedList<string, string>)handler.Last("data").Message;
            Assert.Equal("XT1900-1", data["modelName"]);
            Assert.Equal("evritra/x1/x1:9/PPS29/42:user/release-keys", data["fingerPrint"]);
            Assert.Equal("retus", data["roCarrier"]);
            Assert.Equal("M8996_1.2 X1_S100", data["fsgVersion"]);
            Assert.Equal("862000000000011", data["imei"]);
            Assert.Equal("Blur_Version.29.11.X1", data["blurVersion"]);
            Assert.Equal("X1_S100", data["softwareVersion"]);
            Assert.Equal("Dual", data["simCount"]);
            Assert.Equal("EVR0000001", data["serialno"]);
            // The closing "step" message is named after the use case, not the recipe step, and
            // carries the overall result with progress 100.
            RecipeMessage end = handler.Last("step");
            Assert.Equal("EVRIREX_Read_Fastboot", end.StepName);
            Assert.Equal(Result.Passed, end.OverallResult);
            Assert.Equal(100, end.Progress);
        }

        [Fact]
        public void FlashRecipeFlashesEachPartitionInOrder()
        {
            // The image files are written into the phone folder so the flash commands point at
            // paths that exist.
            phone.Write("boot.img", "boot");
            phone.Write("system.img", "system");
            string boot = Path.Combine(phone.Dir, "boot.img");
            string system = Path.Combine(phone.Dir, "system.img");

            Assert.True(Run(UseCase.EVRIREX_Recovery, Device.Instance, FlashRecipe("flash boot " + boot, "flash system " + system, "erase userdata")));

            // The stub appends each command it runs to "flashed", so this checks that all three
            // ran and in what order.
            Assert.Equal("flash boot " + boot + "\nflash system " + system + "\nerase userdata\n", phone.Read("flashed"));
            Assert.Equal(Result.Passed, handler.Last("step").OverallResult);
            // After a completed run, the device is expected to be unlocked for business again.
            Assert.False(Device.Instance.IsLockedForBusiness);
        }

        [Fact]
        public void FailedPartitionEndsTheRun()
        {
            phone.Write("boot.img", "boot");
            phone.Write("system.img", "system");
            // Listing "system" in "fails" makes the system flash fail, and the run stops there, so
            // neither it nor "erase userdata" appears in "flashed".
            phone.Write("fails", "system\n");
            string boot = Path.Combine(phone.Dir, "boot.img");

            Assert.True(Run(UseCase.EVRIREX_Recovery, Device.Instance, FlashRecipe("flash boot " + boot, "flash system " + Path.Combine(phone.Dir, "system.img"), "erase userdata")));

            Assert.Equal("flash boot " + boot + "\n", phone.Read("flashed"));
            RecipeMessage end = handler.Last("step");
            Assert.Equal("EVRIREX_Recovery", end.StepName);
            Assert.Equal(Result.Failed, end.OverallResult);
            // Run still returns true here, because a step failure is reported through the final
            // step message with progress below 100.
            Assert.True(end.Progress < 100);
        }

        [Fact]
        public void WaitForAdbPassesOnlyWhenAPhoneIsFound()
        {
            string recipe = "{\"Name\":\"wait\",\"UseCase\":\"EVRIREX_Recovery\",\"Steps\":[{\"Name\":\"Wait\",\"Step\":\"WaitConnectByAdb\",\"Args\":{\"PromptText\":\"Connect\",\"Timeout\":10000}}]}";
            // Each call runs the one-step recipe and returns the overall result of the last step
            // message.
            Func<Result> wait = () =>
            {
                Assert.True(Run(UseCase.EVRIREX_Recovery, Device.Instance, recipe));
                return handler.Last("step").OverallResult;
            };

            // Prompts hands Token to the waiting box's callback; with an already-cancelled token
            // and the phone still in fastboot mode, the wait is expected to fail.
            prompts.Token = new CancellationToken(true);
            Assert.Equal(Result.Failed, wait());

            // Switching the stub to adb mode and passing an uncancelled token lets the wait find
            // the phone.
            phone.Write("mode", "adb");
            prompts.Token = CancellationToken.None;
            Assert.Equal(Result.Passed, wait());
        }

        [Fact]
        public void RunRefusesWhatItCannotStart()
        {
            // A null device is refused before any step, with "No device connected" as the content
            // of the first box.
            Assert.False(Run(UseCase.EVRIREX_Recovery, null, FlashRecipe("erase userdata")));
            Assert.Equal("No device connected", prompts.Contents[0]);

            // A step type the runner does not know is refused with a prompt asking the user to
            // upgrade the client.
            string unknown = "{\"Name\":\"x\",\"Steps\":[{\"Name\":\"x\",\"Step\":\"NoSuchStep\",\"Args\":{}}]}";
            Assert.False(Run(UseCase.EVRIREX_Recovery, Device.Instance, unknown));
            Assert.Contains("upgrade to the latest client", prompts.Contents[1]);

            // An empty recipe string is refused under the title "Run recipe failed!".
            Assert.False(Run(UseCase.EVRIREX_Recovery, Device.Instance, string.Empty));
            Assert.Equal("Run recipe failed!", prompts.Titles[2]);

            // None of the three refusals emits a handler message or runs a fastboot command.
            Assert.Empty(handler.Messages);
            Assert.Equal(string.Empty, phone.Read("flashed"));
        }

        private class Handler : IMessageHandler
        {
            public readonly List<Tuple<string, RecipeMessage>> Messages = new List<Tuple<string, RecipeMessage>>();

            public string HandlerID
            {
                get { return "test"; }
            }

            /// <summary>
            /// The cast expects every message sent to this handler to be a RecipeMessage; any other
            /// type throws InvalidCastException here.
            /// </summary>
            public void Do(string tag, object content)
            {
                Messages.Add(Tuple.Create(tag, (RecipeMessage)content));
            }

            public RecipeMessage Last(string tag)
            {
                // FindLast returns null when no message has the tag, and .Item2 would then throw,
                // so callers only ask after a run has emitted that tag.
                return Messages.FindLast(m => m.Item1 == tag).Item2;
            }
        }
    }
}
