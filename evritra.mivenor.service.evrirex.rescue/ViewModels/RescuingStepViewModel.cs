/*
 * Drives the last step of a device rescue wizard. It maps a RescueStatus onto the rescue button's
 * label, tag, colours and enabled state, and runs the recovery when that button is pressed. A
 * "Rescue" click checks that no device is connected and asks for consent and a backup
 * confirmation. It then builds a RecipeResources set from the resources received through
 * PrevStepMatchedHandler, subscribes to the message queue and notify events, and starts
 * UseCaseRunner. Progress comes back through Do, because the instance registers itself with
 * MessageHandlerHelper; Do fills the progress bar and decides success or failure. The
 * _RescueFinished, _Quit and _ExistsCountryCodeSetting flags are reset before each run and are
 * shared by Do and the notify handler.
 */
using GoogleAnalytics;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.smartdevice;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.mivenor.service.evrirex.rescue.Business.Message;
using evritra.mivenor.service.evrirex.rescue.Entity;
using evritra.mivenor.service.evrirex.rescue.common;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;
using evritra.mivenor.service.evrirex.rescue.ServiceProxy;
using evritra.mivenor.service.evrirex.rescue.Unity;
using evritra.themes.generic.Command;
using evritra.themes.generic.Component;
using evritra.themes.generic.ViewModels;
using evritra.themes.generic.Controls;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Media;
using evritra.mivenor.service.framework.lang;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    /// <summary>
    /// Serves both as a wizard step, through its base class, and as an IMessageHandler that
    /// receives recipe messages while a rescue runs.
    /// </summary>
    public class RescuingStepViewModel : RescueStepViewModel, IMessageHandler
    {
        /// <summary>
        /// Owning view model; this class sets its tips, TipsInfo and RescueTipsVisibility, and
        /// calls its reset when the user presses Finish or Fail.
        /// </summary>
        UpdateMainViewModel m_mainViewModel;
        ButtonViewModel _rescueButtonViewModel;
        /// <summary>
        /// Filled by PrevStepMatchedHandler; the click handler and DataCollection read it, so the
        /// rescue path relies on that handler having run first.
        /// </summary>
        ResourceResponseModel _Resources;
        /// <summary>
        /// Set in Initialize; GoUpdateButtonIsEnabled and OnNotifyEventHandler reach the product
        /// and device-model steps through it.
        /// </summary>
        ResourceMatchingStepHostViewModel _hostStep;
        private RescueStatus _rescueStatus;
        private double _progressBarValue;
        private bool _isEnabled;
        private Visibility _comboboxVisibility = Visibility.Hidden;
        private Visibility _progressBarVisibility = Visibility.Hidden;
        /// <summary>
        /// Starts true, so a first status of ReadyToApply or LabelNoStart causes no change; the
        /// setter only reaches _hostStep when the value actually flips.
        /// </summary>
        private bool _goUpdateButtonIsEnabled = true;
        /// <summary>
        /// Becomes true on the first Passed step message at progress 100; it separates that first
        /// completion from the messages that follow it.
        /// </summary>
        private bool _RescueFinished;
        /// <summary>
        /// Static, so every instance shares one id; HandlerID returns it.
        /// </summary>
        static volatile string _GUID;
        /// <summary>
        /// Set when the user rejects a model mismatch, so that Do does not report a failure for the
        /// abandoned run.
        /// </summary>
        private bool _Quit;
        /// <summary>
        /// Counts step messages at 100 that arrive after completion and carry another step name; a
        /// nonzero count selects the country-code result dialogs.
        /// </summary>
        private int _ExistsCountryCodeSetting;

        public RescuingStepViewModel(UpdateMainViewModel mainViewModel)
        {
            m_mainViewModel = mainViewModel;
        }

        static RescuingStepViewModel()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            Guid myuuid = Guid.NewGuid();
            _GUID = myuuid.ToString("N");
        }

        /// <summary>
        /// Must run before any status is applied, because SetRescueStatus writes to the
        /// RescueButtonViewModel created here; the button starts disabled and tagged "Rescue".
        /// </summary>
        public void Initialize(ResourceMatchingStepHostViewModel hostStep)
        {
            this._hostStep = hostStep;
            this.NextStepIconVisibility = Visibility.Hidden;
            this.TipsTitle = string.Empty;
            this.IsLastStep = true;
            this.RootContainerVisibility = Visibility.Collapsed;
            ProgressBarVisibility = Visibility.Hidden;

            // The Tag is what the click handler branches on; SetRescueStatus rewrites Tag and
            // Content for each status.
            this.RescueButtonViewModel = new ButtonViewModel()
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")),
                MouseOverBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D6D7D9")),
                DisabledBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#B2B2B2")),
                MouseOverForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#036ee2")),
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2986ff")),
                FontSize = Convert.ToDouble(new FontSizeConverter().ConvertFromString("9pt")),
                ClickCommand = new RelayCommand(RescueButtonClickCommandHandler),
                Tag="Rescue",
                Content = "Rescue",
                IsEnabled=false
            };
        }

        public ButtonViewModel RescueButtonViewModel
        {
            get { return _rescueButtonViewModel; }
            set
            {
                // Assigning the same instance again raises no change notification.
                if (this._rescueButtonViewModel == value)
                {
                    return;
                }
                this._rescueButtonViewModel = value;
                base.OnPropertyChanged("RescueButtonViewModel");
            }
        }

        public Visibility ComboboxVisibility
        {
            get { return _comboboxVisibility; }
            set
            {
                // Unlike the other properties, this setter raises a notification even when the
                // value is unchanged.
                _comboboxVisibility = value;
                base.OnPropertyChanged("ComboboxVisibility");
            }
        }

        public void LoadDatas(object parameter)
        {
            // The parameter is ignored; loading only enables the button in its ready state.
            SetRescueStatus(RescueStatus.ReadyToApply);
        }

        private void RescueButtonClickCommandHandler(object parameter)
        {
            // The tag was set by SetRescueStatus. "Rescue" must pass the precondition check before
            // going on to the consent flow, while "Finish" and "Fail" only tear down the finished
            // run.
            var tag = this.RescueButtonViewModel.Tag.ToString();
            if (tag == "Rescue")
            {
                if (!PreconditionCheck())
                {
                    return;
                }
            }
            if (tag == "Finish" || tag == "Fail")
            {
                m_mainViewModel.RescueTipsVisibility = false;
                // These removals match the subscriptions made before the run. A new delegate
                // instance still removes the old one because delegate equality compares target and
                // method.
                MessageQueue.Instance.OnQueueChanged -= new EventHandler<Object>(_MessageQueue_OnQueueChanged);
                Messagebox.Instance.OnNotifyEvent -= new OnNotify(OnNotifyEventHandler);
                MessageQueue.Instance.StopMonitor();
                SetRescueStatus(RescueStatus.ReadyToApply);
                m_mainViewModel.ResetToNoStart();
                return;
            }
            // An analytics failure is logged and swallowed, so it cannot stop the rescue.
            try
            {
                Plugin.Tracker.Send(HitBuilder.CreateCustomEvent(Plugin.Category, "rescueBtnClick", "begin to rescue button click").Build());

            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("rescue button click, tracker.send command occur an exception", ex);
            }
            var win = new OkCancelWindowModel().CreateWindow(RescueFlashContext.SingleInstance.HostMainWindowHandle, "Information Collection", "In order to keep valid after-sales service, your information will be collected this time. Are you sure to continue?", "Cancel", "Proceed", null);
            // Captured by the dialog lambda and read once ProcessWithMask returns; it stays false
            // unless the OK result was set.
            var isOk = false;
            HostProxy.SingleInstance.HostMaskLayerWrapper.New(win, true, false, WindowStartupLocation.CenterOwner, HostMaskLayerWrapper.CloseMaskOperation.DoNothing).ProcessWithMask(
                new Action(() =>
                {
                    win.ShowDialog();
                    isOk = win.WindowModel.GetViewModel<OKCancelViewModel>().IsOKResult;
                })
            );
            if (isOk)
            {
                m_mainViewModel.ClearStepTips();
                // When a country-code resource is present, an extra notice is shown before the
                // backup prompt.
                if (this._Resources.CountryCode != null)
                {
                    Messagebox.Instance.MessageBox(string.Empty, StaticResourceContent.SingleInstance.RESCUE_LESS_SIZE, ButtonStyle.One, new string[] { "OK" }, string.Empty);
                }

                var img = RescueComponentResources.SingleInstance.GetResource("backupDrawingImage") as System.Windows.Media.ImageSource;
                // A result of 0 ends the click here with nothing started; any other result
                // continues to the run.
                if (Messagebox.Instance.MessageBox(StaticResourceContent.SingleInstance.RESCUE_BACKUP_FILE_TITLE, StaticResourceContent.SingleInstance.RESCUE_BACKUP_FILE_CONTENT, ButtonStyle.Two, new string[] { "Proceed", "Cancel" }, img) == 0)
                {
                    return;
                }

                // From here the status is Rescuing, which disables the button and locks the
                // earlier steps; registering this instance lets Do receive the run's messages.
                m_mainViewModel.RescueTipsVisibility = true;
                SetRescueStatus(RescueStatus.Rescuing);
                MessageHandlerHelper.Instance.Add(this);
                var runner = new UseCaseRunner();
                MessageBoxHelper.Instance.Message = Messagebox.Instance;
                // Only resources that exist are added; for example, a rom and a tool with no
                // country code give two entries.
                var resResources = new RecipeResources();
                if (this._Resources.RomResource != null)
                {
                    resResources.AddResource(RecipeResources.Rom, this._Resources.RomResource.URI);
                }
                if (this._Resources.ToolResource != null)
                {
                    resResources.AddResource(RecipeResources.Tool, this._Resources.ToolResource.URI);
                }
                if (this._Resources.CountryCode != null)
                {
                    resResources.AddResource(RecipeResources.CountryCode, this._Resources.CountryCode.URI);
                }
                // The flags are reset before subscribing, so values left from an earlier run
                // cannot steer Do.
                FlashContext.SingleInstance.IsExecuteRescueWork = true;
                _RescueFinished = false;
                _Quit = false;
                _ExistsCountryCodeSetting = 0;
                // The queue is cleared before the handler is attached, so tips from an earlier run
                // are not re-added.
                MessageQueue.Instance.Clear();
                MessageQueue.Instance.OnQueueChanged += new EventHandler<Object>(_MessageQueue_OnQueueChanged);
                Messagebox.Instance.OnNotifyEvent += new OnNotify(OnNotifyEventHandler);
                // If Run reports false, the status, work flag, tips visibility and subscriptions
                // set above are put back, and the queue monitor is stopped.
                if (!runner.Run(UseCase.EVRIREX_Recovery, FlashContext.SingleInstance.DeviceManager.CurrentDevice, this._Resources.RecipeResource, resResources, true))
                {
                    m_mainViewModel.RescueTipsVisibility = false;
                    SetRescueStatus(RescueStatus.ReadyToApply);
                    FlashContext.SingleInstance.IsExecuteRescueWork = false;
                    MessageQueue.Instance.OnQueueChanged -= new EventHandler<Object>(_MessageQueue_OnQueueChanged);
                    Messagebox.Instance.OnNotifyEvent -= new OnNotify(OnNotifyEventHandler);
                    MessageQueue.Instance.StopMonitor();
                }
            }
        }

        /// <summary>
        /// Answers notify requests raised during the run. Only "check_fastboot_modelname" with
        /// exactly one item is handled: it returns true when the detected name equals the selected
        /// device-model text, for example "X1" against "X1". Every other case returns false.
        /// </summary>
        private object OnNotifyEventHandler(string tag, params object[] data)
        {
            if ("check_fastboot_modelname" == tag && data != null && data.Length == 1)
            {
                var curModelName = data[0].ToString();
                var model = _hostStep.DeviceModelStepViewModel.Content as ListBoxItemViewModel;
                if (curModelName == model.ItemText)
                {
                    return true;
                }
                {
                    // On a mismatch, the detected name is shown in a one-button dialog, and the
                    // run is abandoned whatever the answer.
                    var ret = Messagebox.Instance.MessageBoxOneButton(string.Empty, string.Format(LangTranslation.Translate(StaticResourceContent.SingleInstance.RESCUE_FASTBOOT_DEVICE_CONFIRM), curModelName), "Apply detected info.");

                    // _Quit is set before teardown, so a later overall step message is not treated
                    // as a failure in Do.
                    _Quit = true;
                    MessageQueue.Instance.OnQueueChanged -= new EventHandler<Object>(_MessageQueue_OnQueueChanged);
                    Messagebox.Instance.OnNotifyEvent -= new OnNotify(OnNotifyEventHandler);
                    MessageQueue.Instance.Clear();
                    MessageQueue.Instance.StopMonitor();
                    FlashContext.SingleInstance.IsExecuteRescueWork = false;
                    // The status reset runs on the host dispatcher; LabelNoStart leaves the button
                    // disabled.
                    HostProxy.SingleInstance.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        m_mainViewModel.RescueTipsVisibility = false;
                        SetRescueStatus(RescueStatus.LabelNoStart);
                    }));

                    // A result of 1 copies the detected name into the product and model combo
                    // boxes; any other result clears the model selection. Both paths return false.
                    if (ret == 1)
                    {
                        _hostStep.ProductStepViewModel.ResetMarketNameComboBoxValue(curModelName);
                        _hostStep.DeviceModelStepViewModel.ResetModelNameComboBoxValue(_hostStep.ProductStepViewModel.GetModelNameSet(curModelName), curModelName);
                        return false;
                    }
                    else
                    {
                        Plugin.MainDispatcher.Invoke(new Action(() =>
                        {
                            _hostStep.DeviceModelStepViewModel.ComboBoxSelectedValue = null;
                        }));
                    }
                }
            }
            return false;
        }

        void _MessageQueue_OnQueueChanged(object sender, object e)
        {
            // Runs on the main dispatcher, and only OKCancelViewModel items are added to
            // RescueTips; null and other objects are ignored.
            Plugin.MainDispatcher.Invoke(new Action(() =>
            {
                if (e != null)
                {
                    if (e is OKCancelViewModel)
                    {
                        m_mainViewModel.RescueTips.Add(e as OKCancelViewModel);
                    }
                }
            }));
        }

        void ShowFailWarningWin()
        {
            // Shows a modal warning under the host mask layer.
            var win = new OkWindowModel().CreateWindow(RescueFlashContext.SingleInstance.HostMainWindowHandle, "Warning", "Failed to complete rescuing!", "OK", null, true);
            HostProxy.SingleInstance.HostMaskLayerWrapper.New(win, true, false, WindowStartupLocation.CenterOwner, HostMaskLayerWrapper.CloseMaskOperation.DoNothing).ProcessWithMask(
                new Action(() =>
                {
                    win.ShowDialog();
                })
            );
        }

        public RescueStatus RescueStatus
        {
            // Calls to SetRescueStatus made elsewhere do not update this field, so it reflects
            // only assignments through this setter.
            get { return _rescueStatus; }
            set
            {
                if (this._rescueStatus == value)
                {
                    return;
                }
                // The setter returns early when the value is equal; otherwise it stores the value
                // and applies it to the button.
                this._rescueStatus = value;

                //更改按钮显示状态
                SetRescueStatus(_rescueStatus);
            }
        }

        /// <summary>
        /// Maps each status onto the button and the visibility flags; statuses not listed change
        /// nothing. ReadyToApply and LabelNoStart reset the bar to 0, while Rescuing leaves the
        /// value for Do to fill.
        /// </summary>
        private void SetRescueStatus(RescueStatus status)
        {
            switch (status)
            {
                case RescueStatus.LabelNoStart:
                    this.RescueButtonViewModel.IsEnabled = false;
                    this.RescueButtonViewModel.Content = "Rescue";
                    this.RescueButtonViewModel.Tag = "Rescue";
                    this.ProgressBarVisibility = Visibility.Hidden;
                    ProgressBarValue = 0;
                    // Setting this to true also re-enables the product and device-model steps
                    // through the GoUpdateButtonIsEnabled setter.
                    this.GoUpdateButtonIsEnabled = true;
                    m_mainViewModel.TipsInfo = string.Empty;
                    this.ComboboxVisibility = Visibility.Collapsed;
                    break;
                case RescueStatus.ReadyToApply:
                    this.RescueButtonViewModel.IsEnabled = true;
                    this.RescueButtonViewModel.Content = "Rescue";
                    this.RescueButtonViewModel.Tag = "Rescue";
                    this.ProgressBarVisibility = Visibility.Hidden;
                    ProgressBarValue = 0;
                    this.GoUpdateButtonIsEnabled = true;
                    this.ComboboxVisibility = Visibility.Collapsed;
                    m_mainViewModel.TipsInfo = string.Empty;
                    // Restores the colours that Failed changes.
                    RescueButtonViewModel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2986ff"));
                    RescueButtonViewModel.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    break;
                case RescueStatus.Rescuing:
                    this.RescueButtonViewModel.IsEnabled = false;
                    this.RescueButtonViewModel.Content = "Rescuing...";
                    this.RescueButtonViewModel.Tag = "Rescuing...";
                    this.ProgressBarVisibility = Visibility.Visible;
                    this.IsEnabled = true;
                    // Locks the product and model steps while the run is active.
                    this.GoUpdateButtonIsEnabled = false;
                    this.ComboboxVisibility = Visibility.Visible;
                    break;
                case RescueStatus.Success:
                    this.RescueButtonViewModel.IsEnabled = true;
                    this.RescueButtonViewModel.Content = "Finish";
                    this.RescueButtonViewModel.Tag = "Finish";
                    // The bar stays visible after the run, so the final progress remains shown.
                    this.ProgressBarVisibility = Visibility.Visible;
                    this.IsEnabled = true;
                    this.GoUpdateButtonIsEnabled = false;
                    m_mainViewModel.TipsInfo = string.Empty;
                    this.ComboboxVisibility = Visibility.Visible;
                    RescueButtonViewModel.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    break;
                case RescueStatus.Failed:
                    this.RescueButtonViewModel.IsEnabled = true;
                    this.RescueButtonViewModel.Content = "Fail";
                    this.RescueButtonViewModel.Tag = "Fail";
                    this.ProgressBarVisibility = Visibility.Visible;
                    this.IsEnabled = false;
                    this.GoUpdateButtonIsEnabled = false;
                    this.ComboboxVisibility = Visibility.Visible;
                    m_mainViewModel.TipsInfo = string.Empty;
                    // Failed alone uses a red background with white text; CountryCodeSettingFailed
                    // shows the same "Fail" tag on white.
                    RescueButtonViewModel.Background = new SolidColorBrush(Colors.Red);
                    RescueButtonViewModel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                    break;
                case RescueStatus.CountryCodeSettingFailed:
                    this.RescueButtonViewModel.IsEnabled = true;
                    this.RescueButtonViewModel.Content = "Fail";
                    this.RescueButtonViewModel.Tag = "Fail";
                    this.ProgressBarVisibility = Visibility.Visible;
                    this.IsEnabled = false;
                    this.GoUpdateButtonIsEnabled = false;
                    this.ComboboxVisibility = Visibility.Visible;
                    m_mainViewModel.TipsInfo = string.Empty;
                    RescueButtonViewModel.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    break;
            }
        }

        public Visibility ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set {
                // Each of these setters returns early on an equal value, so bindings are notified
                // only on real changes.
                if (_progressBarVisibility == value)
                {
                    return;
                }
                _progressBarVisibility = value;
                base.OnPropertyChanged("ProgressBarVisibility");
            }
        }
        public double ProgressBarValue
        {
            get { return _progressBarValue; }
            set
            {
                if (_progressBarValue == value)
                {
                    return;
                }
                _progressBarValue = value;
                base.OnPropertyChanged("ProgressBarValue");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }
                _isEnabled = value;
                base.OnPropertyChanged("IsEnabled");
            }
        }

        public bool GoUpdateButtonIsEnabled
        {
            get { return _goUpdateButtonIsEnabled; }
            set
            {
                if (_goUpdateButtonIsEnabled == value)
                {
                    return;
                }
                _goUpdateButtonIsEnabled = value;
                // Propagates the value to the product and device-model steps, so _hostStep must
                // already be set when a change happens.
                this._hostStep.ProductStepViewModel.IsEnabled = value;
                this._hostStep.DeviceModelStepViewModel.IsEnabled = value;
                base.OnPropertyChanged("GoUpdateButtonIsEnabled");
            }
        }

        /// <summary>
        /// 消息标识
        /// </summary>
        public string HandlerID
        {
            // Returns the shared static id, so all instances answer with the same HandlerID.
            get { return _GUID; }
        }

        /// <summary>
        /// (检查前置条件未满足，则返回false)
        /// </summary>
        /// <returns></returns>
        private bool PreconditionCheck()
        {
            // The only condition currently checked is the device count.
            if (!DeviceConnectCountCheck())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 检测有多少台手机连接至电脑
        /// </summary>
        private bool DeviceConnectCountCheck()
        {
            // A missing manager or device list fails the check without showing a dialog.
            if (HostProxy.SingleInstance.DeviceManager == null || HostProxy.SingleInstance.DeviceManager.DeviceConnectionManager == null || HostProxy.SingleInstance.DeviceManager.DeviceConnectionManager.ConnectedDevices == null)
            {
                return false;
            }
            // Any connected device, even one, blocks the rescue with a warning; it proceeds only
            // when this manager reports zero connected devices.
            if (HostProxy.SingleInstance.DeviceManager.DeviceConnectionManager.ConnectedDevices.Count > 0)
            {
                var win = new OkWindowModel().CreateWindow(RescueFlashContext.SingleInstance.HostMainWindowHandle, "Warning", "Make sure that no device is connected.", "OK", null, true);
                HostProxy.SingleInstance.HostMaskLayerWrapper.New(win, true, false, WindowStartupLocation.CenterOwner, HostMaskLayerWrapper.CloseMaskOperation.DoNothing).ProcessWithMask(
                    new Action(() =>
                    {
                        win.ShowDialog();
                    })
                );
                return false;
            }
            return true;
        }

        protected override void PrevStepMatchedHandler(object sender, ConditionMatchedEventArgs e)
        {
            // The status is reset before _Resources is replaced. The "as" cast stores null when
            // the content is not a ResourceResponseModel.
            base.PrevStepMatchedHandler(sender, e);
            SetRescueStatus(RescueStatus.ReadyToApply);
            _Resources = e.Content as ResourceResponseModel;
        }

        protected override void OnConditionMatched(object sender, ConditionMatchedEventArgs e)
        {
            base.OnConditionMatched(sender, e);
            SetRescueStatus(RescueStatus.ReadyToApply);
        }

        protected override void OnConditionUnMatched(object sender, EventArgs e)
        {
            base.OnConditionUnMatched(sender, e);
            // When the conditions stop matching, the button is disabled and the tips are cleared.
            SetRescueStatus(RescueStatus.LabelNoStart);
        }

        public void Do(string tag, object content)
        {
            // A direct cast: content that is not a RecipeMessage throws InvalidCastException. Only
            // EVRIREX_Recovery messages are processed after logging.
            var message = (RecipeMessage)content;
            LogHelper.LogInstance.Debug("Rescuing notify message: " + JsonHelper.SerializeObject2Json(message));
            if (message.UseCase == UseCase.EVRIREX_Recovery)
            {
                if ("step" == tag||"progress" == tag)
                {
                    // Both step and progress messages move the bar to the reported value.
                    ProgressBarValue = message.Progress;
                }

                if ("step" == tag)
                {
                    // The first Passed step at 100 only marks completion and returns; the messages
                    // that follow decide the final outcome.
                    if (message.Progress == 100 && !_RescueFinished&& message.OverallResult==Result.Passed)
                    {
                        _RescueFinished = true;
                        return;
                    }
                    // An overall-named step that arrives before completion, while the user has not
                    // quit, counts as a failure. The handler unregisters, collects data with false
                    // and shows Failed.
                    if (message.StepName == UseCase.EVRIREX_Recovery.ToString() && !_RescueFinished&&!_Quit)
                    {
                        FlashContext.SingleInstance.IsExecuteRescueWork = false;
                        MessageHandlerHelper.Instance.Remove(this);

                        DataCollection(false);
                        Plugin.MainDispatcher.Invoke(new Action(() =>
                        {
                            SetRescueStatus(RescueStatus.Failed);
                        }));
                        return;
                    }
                    if (message.Progress == 100 && _RescueFinished)
                    {
                        // After completion, each step at 100 with another name is counted as a
                        // country-code step; two such messages leave the count at 2.
                        if (message.StepName != UseCase.EVRIREX_Recovery.ToString())
                        {
                            _ExistsCountryCodeSetting++;
                            return;
                        }
                    }
                    // The overall step at 100 after completion ends the run. With country-code
                    // steps, its result picks the success or failed dialog; otherwise the
                    // rescue-success dialog shows the message text. The status becomes Success in
                    // every branch, while DataCollection receives successFlag.
                    if (message.StepName == UseCase.EVRIREX_Recovery.ToString() && message.Progress == 100 && _RescueFinished)
                    {
                        FlashContext.SingleInstance.IsExecuteRescueWork = false;
                        var successFlag = true;
                        if (_ExistsCountryCodeSetting > 0)
                        {
                            if (message.OverallResult == Result.Passed)
                            {
                                Messagebox.Instance.MessageBox("", StaticResourceContent.SingleInstance.COUNTRYCODE_SETTING_SUCCESS_TITLE, ButtonStyle.One, new string[] { "OK" }, string.Empty);
                            }
                            else
                            {
                                successFlag = false;
                                Messagebox.Instance.MessageBox("", StaticResourceContent.SingleInstance.COUNTRYCODE_SETTING_FAILED_TITLE, ButtonStyle.One, new string[] { "OK" }, string.Empty);
                            }
                        }
                        else
                        {
                            Messagebox.Instance.MessageBox(StaticResourceContent.SingleInstance.RESCUE_SUCCESS_TITLE, message.Message?.ToString(), ButtonStyle.One, new string[] { "OK" }, string.Empty);
                        }
                        DataCollection(successFlag);
                        Plugin.MainDispatcher.Invoke(new Action(() =>
                        {
                            SetRescueStatus(RescueStatus.Success);
                        }));
                        return ;
                    }

                }

                else if ("start" == tag)
                {
                    // A start message puts its text, which may be null, into TipsInfo.
                    HostProxy.SingleInstance.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        m_mainViewModel.TipsInfo = message.Message?.ToString();
                    }));
                }
                else if ("finish" == tag)
                {
                    // A finish message's text is shown in an information dialog on the host
                    // dispatcher.
                    var successPromptText = message.Message.ToString();
                    HostProxy.SingleInstance.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        Messagebox.Instance.MessageBox("Information", successPromptText, ButtonStyle.One, new string[] { "OK" }, (ImageSource)null);
                    }));
                }
            }
        }

        /// <summary>
        /// Fills the shared rescueInfo record and sends it through
        /// WebServiceProxy.SyncRescueFlashInfo. The version is the rom name, or null when there is
        /// no rom; the time is local in 24-hour format.
        /// </summary>
        private void DataCollection(bool success)
        {
            SyncRescueFlashInfo.CurrentInfo.rescueInfo.Version = _Resources.RomResource?.Name;
            SyncRescueFlashInfo.CurrentInfo.rescueInfo.RescueResult = success;
            SyncRescueFlashInfo.CurrentInfo.rescueInfo.RescueTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            SyncRescueFlashInfo.CurrentInfo.rescueInfo.category = m_mainViewModel.ResourceMatchingStepViewModel.BaseResourceParams.GetParameter("category");
            SyncRescueFlashInfo.CurrentInfo.rescueInfo.automatched = UpdateMainViewModel.ManualSet;
            // The business log is copied only on failure but cleared on every call, so the next
            // run starts with an empty log.
            if (!success)
            {
                //获取回退收集的日志
                SyncRescueFlashInfo.CurrentInfo.rescueInfo.errorMsg = BusinessLog.Instance.ToString();
            }
            BusinessLog.Instance.Clear();
            // Without user info, userName keeps whatever value the shared record already held.
            if (HostProxy.SingleInstance.UserInfo != null)
            {
                SyncRescueFlashInfo.CurrentInfo.rescueInfo.userName = HostProxy.SingleInstance.UserInfo.UserName;
            }
            SyncRescueFlashInfo.CurrentInfo.rescueInfo.clientUuid = GlobalFun.GetClientUUID();
            WebServiceProxy.SingleInstance.SyncRescueFlashInfo(SyncRescueFlashInfo.CurrentInfo.rescueInfo);
        }
    }
}
