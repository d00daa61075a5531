/*
 * A WPF control that shows the connected phone, the newer ROM the firmware service offers, and how
 * an update runs. A private State, set only through SetState, decides whether the progress bar and
 * the action button show and what the button says. btnAction_Click reads that state to either
 * start an update through FlashClick or close a finished one through FlashFinished.
 * CheckRowNewVersion queries off the UI thread, and Handle receives update messages from the
 * worker thread. Both send their screen changes back through the Dispatcher, and every visible
 * string passes through LangTranslation.Translate.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.lang;
using evritra.mivenor.service.framework.services.Device;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.evrirex.vibeflash.ControlsController;

namespace evritra.mivenor.service.evrirex.vibeflash.Controls
{
    /// <summary>
    /// The update view: the phone, the newer ROM the firmware service offers, and the update's
    /// progress, tips and outcome as the update's messages tell them.
    /// </summary>
    public partial class DeviceNewVersion : UserControl, IViewBase, IMessageHandler
    {
        private enum State
        {
            NoStart,
            Checking,
            UpToDate,
            NewVersion,
            Flashing,
            Failed,
            Succeeded
        }

        /// <summary>
        /// Only btnAction_Click reads this, to choose between starting an update and closing a
        /// finished one.
        /// </summary>
        private State state = State.NoStart;

        public DeviceNewVersion()
        {
            InitializeComponent();
            StrViewId = TypeEnum.OTAViewIDDefine.DeviceNewVersion;
            // Starting in NoStart hides both the progress bar and the button until a check finds
            // something.
            SetToNoStart();
        }

        /// <summary>
        /// The user asked for the update.
        /// </summary>
        public event EventHandler FlashClick;

        /// <summary>
        /// The user closed a finished update, failed or done.
        /// </summary>
        public event EventHandler FlashFinished;

        public string StrViewId { get; set; }

        public object TagContent { get; set; }

        public ImageSource IconImageSource
        {
            get { return imgIcon.Source; }
            set { imgIcon.Source = value; }
        }

        public void SetDeviceProperty(IAndroidDevice device)
        {
            txtModel.Text = device.ModelName;
            // CustomerVersion is shown when it has text; if it is null or empty, RomVersion is
            // shown instead.
            txtVersion.Text = Text("Current version: ") + (string.IsNullOrEmpty(device.CustomerVersion) ? device.RomVersion : device.CustomerVersion);
            txtStorage.Text = Text("Free storage: ") + GlobalFun.ConvertLong2String(device.FreeInternalStorage, "F1");
        }

        public void SetDevicePropertyToEmpty()
        {
            txtModel.Text = string.Empty;
            txtVersion.Text = string.Empty;
            txtStorage.Text = string.Empty;
            txtNewVersion.Text = string.Empty;
            txtSize.Text = string.Empty;
            txtNotes.Text = string.Empty;
        }

        /// <summary>
        /// Asks the firmware service for a newer ROM of the phone, away from the UI thread, and
        /// shows it, or that the phone is up to date.
        /// </summary>
        public void CheckRowNewVersion()
        {
            // Checking hides the button, so the user can't start an update while the query runs.
            SetState(State.Checking, Text("Checking for a new version..."));
            Task.Run(() =>
            {
                // If the query throws, this stays null, so the error is logged and then shown the
                // same way as "no newer ROM".
                Device.DeviceInfo found = null;
                try
                {
                    found = ApplicationClass.Instance.FlashOperateCommand.GetNewRomVersion();
                }
                catch (Exception ex)
                {
                    LogHelper.LogInstance.Error("DeviceNewVersion.CheckRowNewVersion failed", ex);
                }
                // The controls may only be touched on the dispatcher thread. BeginInvoke queues
                // the work without blocking this worker task.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (found == null)
                    {
                        SetState(State.UpToDate, Text("Your phone is up to date."));
                        return;
                    }
                    // The ROM's details are filled in before the state changes, so the Update
                    // button appears with them already in place.
                    txtNewVersion.Text = Text("New version: ") + found.CurrentRom.NewVersionName;
                    txtSize.Text = Text("Size: ") + GlobalFun.ConvertLong2String(found.CurrentRom.downloadFileSize, "F1");
                    txtNotes.Text = found.CurrentRom.desc_cn;
                    SetState(State.NewVersion, string.Empty);
                }));
            });
        }

        public void SetToFlashingFailed()
        {
            SetState(State.Failed, Text("The update failed."));
        }

        public void SetToNoStart()
        {
            SetState(State.NoStart, string.Empty);
        }

        public void Active()
        {
        }

        /// <summary>
        /// Clearing the text and going back to NoStart hides the progress bar; its value goes back
        /// to 0 the next time the state becomes Flashing.
        /// </summary>
        public void Reset()
        {
            SetDevicePropertyToEmpty();
            SetToNoStart();
        }

        public void ExecuteBusiness()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Shows the update's messages; they come on the update's thread.
        /// </summary>
        public void Handle(Message msg)
        {
            // Messages arrive on the update's thread, so each one is queued onto the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (msg.Key)
                {
                    case "StepPercent":
                        // Each step reports its own share, which adds to the bar up to a cap of
                        // 100; for example, 70 plus a step of 40 shows 100, not 110.
                        progressFlash.Value = Math.Min(100, progressFlash.Value + Convert.ToDouble(msg.Value));
                        break;
                    case "DownloadProgress":
                    case "ProcessTips":
                        // The message value is turned into text and translated as it is.
                        txtTips.Text = Text(Convert.ToString(msg.Value));
                        break;
                    case "BusinessKey":
                        // Any other BusinessKey value leaves the tips unchanged.
                        if ("ResourceReadlyChecking".Equals(msg.Value))
                        {
                            txtTips.Text = Text("Checking the update files...");
                        }
                        else if ("StartDownloading".Equals(msg.Value))
                        {
                            txtTips.Text = Text("Downloading the update...");
                        }
                        break;
                    case "FinishDownload":
                        if ("AllSuccess".Equals(msg.Value))
                        {
                            txtTips.Text = Text("The update is downloaded.");
                        }
                        break;
                    case "DownloadPause":
                        txtTips.Text = Text("The download is paused.");
                        break;
                    case "FlashFailed":
                        FlashFailMessage failure = msg.Value as FlashFailMessage;
                        // The FailedType name is added to the message only when the value is a
                        // FlashFailMessage; otherwise only the prefix shows.
                        SetState(State.Failed, Text("The update failed: ") + (failure == null ? string.Empty : failure.FailedType.ToString()));
                        break;
                    case "FlashSuccess":
                        // Success fills the bar completely, whatever the steps added up to.
                        progressFlash.Value = 100;
                        SetState(State.Succeeded, Text("The phone restarts to install the update."));
                        break;
                }
            }));
        }

        private void SetState(State newState, string tips)
        {
            state = newState;
            txtTips.Text = tips;
            // The progress bar shows only while flashing or after success. The button shows in
            // NewVersion, Failed and Succeeded, and reads "Update" only in NewVersion.
            progressFlash.Visibility = newState == State.Flashing || newState == State.Succeeded ? Visibility.Visible : Visibility.Collapsed;
            btnAction.Visibility = newState == State.NewVersion || newState == State.Failed || newState == State.Succeeded ? Visibility.Visible : Visibility.Collapsed;
            btnAction.Content = Text(newState == State.NewVersion ? "Update" : "OK");
            if (newState == State.Flashing)
            {
                // Only entering Flashing resets the bar, so a new update starts from 0 while
                // Succeeded keeps its 100.
                progressFlash.Value = 0;
            }
        }

        private void btnAction_Click(object sender, RoutedEventArgs e)
        {
            if (state == State.NewVersion)
            {
                // Moving to Flashing first hides the button, so FlashClick can't be raised twice
                // by a second click.
                SetState(State.Flashing, Text("Preparing the update..."));
                FlashClick?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // From Failed or Succeeded, the button means OK: the control goes back to NoStart
                // and the host is told the update is over.
                SetToNoStart();
                FlashFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        private static string Text(string text)
        {
            return LangTranslation.Translate(text);
        }
    }
}
