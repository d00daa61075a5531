/*
 * Drives the download step of a rescue wizard. When the previous step matches, it receives a
 * resource set, shows the ROM name and size, and checks in the background whether those files are
 * already present. If they are present and a ROM resource exists, it raises its own
 * condition-matched event at once; otherwise it shows an enabled download button. A click hands
 * the file list to the download resources manager, whose status callback moves the button between
 * downloading, paused, failed and success. Reset and unmatch clear Resources, and late callbacks
 * check for that before touching the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using evritra.mivenor.service.framework.download;
using evritra.mivenor.service.framework.services.Download;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;
using evritra.mivenor.service.evrirex.rescue.common;
using evritra.themes.generic.Command;
using evritra.themes.generic.Controls;
using evritra.themes.generic.ViewModels;
using evritra.mivenor.service.evrirex.rescue.Unity;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.evrirex.rescue.Manager;
using evritra.themes.generic;
using evritra.themes.generic.ResManager;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using evritra.mivenor.service.common.log;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    public class DownloadStepViewModel : RescueStepViewModel
    {
        string _targetImageName = string.Empty;
        string _targetImageSize = string.Empty;
        string _ErrorText = string.Empty;

        private UpdateMainViewModel m_mainViewModel;
        private ImageSource _iconImageSource;
        private DownloadButtonViewModel _downloadButtonViewModel;
        public DownloadStepViewModel(UpdateMainViewModel mainViewModel)
        {
            m_mainViewModel = mainViewModel;
        }
        /// <summary>
        /// Must run before the step is used, because it creates DownloadButtonViewModel and every
        /// SetTo method and the background check dereference it. Calling any of them first would
        /// throw a NullReferenceException.
        /// </summary>
        public void Initialize()
        {
            this.NextStepIconVisibility = Visibility.Hidden;
            this.TipsTitle = string.Empty;
            this.IsLastStep = true;
            // The root stays collapsed until Show finds a ROM resource.
            this.RootContainerVisibility = Visibility.Collapsed;

            this.DownloadButtonViewModel = new DownloadButtonViewModel()
            {
                ClickCommand = new RelayCommand(DownloadButtonClickCommandHandler),
                TopBackgroundBrush = new ImageBrush(ComponentResources.SingleInstance.GetResource("drawingImage_downloadTopNormal") as ImageSource) { Stretch = Stretch.None },
                TopMouseOverBackgroundBrush = new ImageBrush(ComponentResources.SingleInstance.GetResource("drawingImage_downloadTopMouseOver") as ImageSource) { Stretch = Stretch.None },
                TopDisabledBackgroundBrush = new ImageBrush(ComponentResources.SingleInstance.GetResource("drawingImage_downloadDisableTopNormal") as ImageSource) { Stretch = Stretch.None },
                BottomBackgroundBrush = new ImageBrush(ComponentResources.SingleInstance.GetResource("drawingImage_downloadBottomNormal") as ImageSource) { Stretch = Stretch.None },
                BottomMouseOverBackgroundBrush = new ImageBrush(ComponentResources.SingleInstance.GetResource("drawingImage_downloadBottomMouseOver") as ImageSource) { Stretch = Stretch.None },
                BottomDisabledBackgroundBrush = new ImageBrush(ComponentResources.SingleInstance.GetResource("drawingImage_downloadDisableBottomNormal") as ImageSource) { Stretch = Stretch.None }
            };
            this.DownloadCommand = new RelayCommand(DownloadCommandHandler);
            // The shared download manager raises this event for every download it handles, so the
            // handler below filters by URL.
            FlashContext.SingleInstance.DownloadManager.DownloadStatusChanged += DownloadManager_DownloadStatusChanged;
        }

        /// <summary>
        /// Only events whose FileUrl equals the current ROM URI are considered, and of those only
        /// Failed is acted on. Icon, tool and country code downloads never reach SetToDownloadFail
        /// through here.
        /// </summary>
        private void DownloadManager_DownloadStatusChanged(object sender, RemoteDownloadStatusEventArgs e)
        {
            if (this.Resources == null || this.Resources.RomResource == null || this.Resources.RomResource.URI != e.FileUrl) {
                return;
            }
            if (e.Status == DownloadStatus.Failed)
            {
                SetToDownloadFail();
            }
        }
        public string TargetImageName
        {
            get
            {
                return _targetImageName;
            }
            set
            {
                _targetImageName = value;
                this.OnPropertyChanged("TargetImageName");
            }
        }
        public string TargetImageSize
        {
            get
            {
                return _targetImageSize;
            }
            set
            {
                _targetImageSize = value;
                this.OnPropertyChanged("TargetImageSize");
            }
        }
        public ImageSource IconImageSource
        {
            get
            {
                return _iconImageSource;
            }
            set
            {
                if (_iconImageSource == value)
                {
                    return;
                }
                _iconImageSource = value;
                this.OnPropertyChanged("IconImageSource");
            }
        }
        public DownloadButtonViewModel DownloadButtonViewModel
        {
            get
            {
                return _downloadButtonViewModel;
            }
            set
            {
                if (_downloadButtonViewModel == value)
                {
                    return;
                }
                _downloadButtonViewModel = value;
                this.OnPropertyChanged("DownloadButtonViewModel");
            }
        }
        public string ErrorText
        {
            get
            {
                return _ErrorText;
            }
            set
            {
                _ErrorText = value;
                // The text is also pushed to the main view model's TipsInfo, so each SetTo method
                // that clears ErrorText also clears the main tip.
                m_mainViewModel.TipsInfo = _ErrorText;
                this.OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// Set to false while the background readiness check in PrevStepMatchedHandler runs, and
        /// back to true when it ends.
        /// </summary>
        bool _IsReady = false;

        public bool IsReady {
            get {
                return _IsReady;
            }
            set {
                if (_IsReady == value) {
                    return;
                }
                _IsReady = value;
                OnPropertyChanged("IsReady");
            }
        }
        /// <summary>
        /// Does nothing before a resource set is loaded. The download panel is shown on every
        /// click, but a click while IsDownloading is true stops after that and queues nothing
        /// again.
        /// </summary>
        private void DownloadButtonClickCommandHandler(object parameter)
        {
            if (this.Resources == null)
            {
                return;
            }
            HostProxy.SingleInstance.HostOperationService.ShowDownloadPanel();
            if (this.DownloadButtonViewModel.IsDownloading)
            {
                return;
            }
            LogHelper.LogInstance.Debug("resuce resource downloa begin");
            // The button is disabled before the request is built, so repeated clicks cannot start
            // a second preparation.
            SetToDownloading();
            List<DownloadInfo> infos = new List<DownloadInfo>();

            // Builds one DownloadInfo per non-null resource. For example, a set with ROM and tool
            // but no country code gives two entries. The icon is not included; SetDeviceIcon
            // fetches it separately.
            foreach (var detailinfo in this.FoundAllFiles()) {
                infos.Add(new DownloadInfo() {
                    DownloadUrl = detailinfo.URI,
                    MD5 = detailinfo.MD5,
                    FileType = detailinfo.Type,
                    UnZip = detailinfo.UnZip
                });
            }
            DownloadResourcesManager.SingleInstance.PrepareFlashingResources(this.Resources.ModelName,
            infos, (modelname, status) =>
            {
                // The manager reports by model name. Callbacks for a model other than the
                // currently loaded one, or after Reset or unmatch cleared Resources, must not
                // change this step's button.
                if (this.Resources == null || modelname != this.Resources.ModelName)
                    return;
                // Started maps to downloading, and Paused re-enables the button without touching
                // ErrorText. Cancelled and UnzipFailed map to failed, and Finished or
                // AlreadyFinished map to success. Any other status leaves the button as it is.
                switch (status)
                {
                    case DownloadStatus.Started:
                        SetToDownloading();
                        break;
                    case DownloadStatus.Paused:
                        SetToDownloadPause();
                        break;
                    case DownloadStatus.Cancelled:
                    case DownloadStatus.UnzipFailed:
                        SetToDownloadFail();
                        break;
                    case DownloadStatus.Finished:
                    case DownloadStatus.AlreadyFinished:
                        SetToDownloadSuccess();
                        // Only a set with a ROM resource lets the wizard advance. The event is
                        // raised through the dispatcher with Invoke, so the next step's handlers
                        // run on that dispatcher's thread.
                        if (this.Resources != null && this.Resources.RomResource != null)
                        {
                            FlashContext.SingleInstance.CurrentDispatcher.Invoke(new Action(() =>
                            {
                                this.OnConditionMatched(this, new ConditionMatchedEventArgs(this.Resources));
                            }));

                        }
                        break;
                }
            });
        }

      
        /// <summary>
        /// Null before the first match and after Reset or OnConditionUnMatched, which is why the
        /// callbacks and Show test it.
        /// </summary>
        ResourceResponseModel Resources { get; set; }
        /// <summary>
        /// Returns the ROM, tool and country code resources in that order, skipping nulls. It
        /// returns an empty list when Resources is null, and the icon is never part of it.
        /// </summary>
        private List<ResourceModel> FoundAllFiles()
        {
            List<ResourceModel> fileList = new List<ResourceModel>();
            if (this.Resources != null)
            {
                if (this.Resources.RomResource != null)
                    fileList.Add(this.Resources.RomResource);
                if (this.Resources.ToolResource != null)
                    fileList.Add(this.Resources.ToolResource);
                if (this.Resources.CountryCode != null)
                    fileList.Add(this.Resources.CountryCode);
            }
            return fileList;
        }
        protected override void PrevStepMatchedHandler(object sender, ConditionMatchedEventArgs e)
        {
            // The base handler runs first.
            base.PrevStepMatchedHandler(sender, e);
            // LoadDatas has to run before Show, the background check and SetDeviceIcon, because
            // they read Resources.
            this.LoadDatas(e.Content);
            this.Show();
            // The readiness check runs off the UI thread. Its result is applied through the
            // dispatcher.
            Task.Factory.StartNew(() =>
            {
                try {
                    // IsReady is false during the check. The finally block sets it back to true
                    // even if the check throws.
                    this.SetIsReady(false);
                    // Asks the manager whether all URIs from FoundAllFiles are already available.
                    // When it reports them ready and there is a ROM, the step goes straight to
                    // success and advances without a click.
                    bool ready = DownloadResourcesManager.SingleInstance.ResourceReady(
                        this.FoundAllFiles().Select(n => { return n.URI; }).ToList());
                    HostProxy.SingleInstance.CurrentDispatcher.Invoke(new Action(() => {
                        if (ready && Resources.RomResource != null) {
                            SetToDownloadSuccess();
                            this.OnConditionMatched(this, new ConditionMatchedEventArgs(Resources));
                        }
                        else {
                            // Otherwise the button is made visible and clickable so the user can
                            // start the download.
                            this.DownloadButtonViewModel.Visibility = Visibility.Visible;
                            this.DownloadButtonViewModel.IsEnabled = true;
                        }
                    }));
                }
                finally {
                    this.SetIsReady(true);
                }
            });
            // Runs right after the task is started and does not wait for it, so the icon can load
            // while the readiness check is still running.
            SetDeviceIcon();
        }
        /// <summary>
        /// Sets IsReady on the HostProxy dispatcher so the change notification is raised there.
        /// Invoke blocks the background task until the assignment is done.
        /// </summary>
        private void SetIsReady(bool ready)
        {
            HostProxy.SingleInstance.CurrentDispatcher.Invoke(new Action(() => {
                this.IsReady = ready;
            }));
        }

        /// <summary>
        /// Follows one of three paths. With no icon resource the image is cleared. If the file
        /// already exists at the download service's path, it is loaded at once. Otherwise the icon
        /// is downloaded, and only a Finished status sets the image; other statuses leave
        /// IconImageSource as it was.
        /// </summary>
        private void SetDeviceIcon()
        {
            if (this.Resources.IconResource == null)
            {
                this.IconImageSource = null;
                return;
            }
            string iconpath = RescueFlashContext.SingleInstance.DownloadManager.DownloadService.GetFilePath(Resources.IconResource.URI);
            if (GlobalFun.Exists(iconpath))
            {
                this.IconImageSource = ConvertIconPath2ImageSource(iconpath);
                return;
            }
            DownloadInfo detailinfo = new DownloadInfo() {
                DownloadUrl = Resources.IconResource.URI,
                MD5 = Resources.IconResource.MD5,
                FileType = Resources.IconResource.Type
            };
            DownloadResourcesManager.SingleInstance.DownloadIcon(detailinfo,(modelname, status)=>
            {
                if (status == DownloadStatus.Finished)
                {
                    // BeginInvoke queues the update without blocking the download callback.
                    FlashContext.SingleInstance.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        // The path is looked up again after the download rather than reusing the
                        // one computed before it. An icon that arrives after Reset or unmatch
                        // cleared Resources is ignored.
                        if (Resources == null)
                            return;
                        iconpath = RescueFlashContext.SingleInstance.DownloadManager.DownloadService.GetFilePath(Resources.IconResource.URI);
                        this.IconImageSource = ConvertIconPath2ImageSource(iconpath);

                    }));
                }
            });
        }
        /// <summary>
        /// Chooses the loader by extension, compared without regard to case. For example, icon.XAML
        /// is parsed as XAML and cast to ImageSource, which gives null if the root is not an image
        /// source. Any other extension is loaded as a bitmap from a file URI. Any exception gives
        /// null, so a broken icon file shows no image instead of failing the step.
        /// </summary>
        private ImageSource ConvertIconPath2ImageSource(string iconPath) {
            ImageSource source = null;
            try {
                string extension = System.IO.Path.GetExtension(iconPath);
                if (string.Compare(".xaml", extension, true) == 0) {
                    source = XamlReader.Parse(System.IO.File.ReadAllText(iconPath)) as ImageSource;
                }
                else {
                    BitmapImage destImage = new BitmapImage();
                    destImage.BeginInit();
                    destImage.UriSource = new Uri(iconPath);
                    destImage.EndInit();
                    source = destImage;
                }
            }
            catch {
                source = null;
            }
            return source;
        }
        /// <summary>
        /// Expects a ResourceResponseModel. The size shown is the manager's file size for the ROM
        /// URI, passed to ConvertLong2String with the F1 format.
        /// </summary>
        public void LoadDatas(object parameter)
        {
            ResourceResponseModel model = parameter as ResourceResponseModel;
            this.Resources = model;
            if (model.RomResource!=null)
            {
                this.TargetImageName = model.RomResource.Name;
                string fileSize = GlobalFun.ConvertLong2String(DownloadResourcesManager.SingleInstance.GetFileSize(model.RomResource.URI), "F1");
                this.TargetImageSize = fileSize;
            }
        }
     
        /// <summary>
        /// Clears the labels and Resources so pending download and icon callbacks ignore their
        /// results. It then returns the button to its disabled, not-downloading state.
        /// </summary>
        protected override void OnConditionUnMatched(object sender, EventArgs e)
        {
            base.OnConditionUnMatched(sender, e);
            this.TargetImageName = string.Empty;
            this.TargetImageSize = string.Empty;
            Resources = null;
            SetToDownloadNoStart();
        }

        private void SetToDownloadNoStart()
        {
            this.DownloadButtonViewModel.IsDownloading = false;
            this.DownloadButtonViewModel.IsEnabled = false;
            this.ErrorText = string.Empty;
        }
        private void SetToDownloading()
        {
            this.DownloadButtonViewModel.IsDownloading = true;
            this.DownloadButtonViewModel.IsEnabled = false;
            this.ErrorText = string.Empty;
        }
        private void SetToDownloadSuccess()
        {
            this.DownloadButtonViewModel.Visibility = Visibility.Hidden;
            this.DownloadButtonViewModel.IsDownloading = false;
            this.DownloadButtonViewModel.IsEnabled = false;
            this.ErrorText = string.Empty;
        }
        /// <summary>
        /// Unlike the other states, pause keeps the current ErrorText.
        /// </summary>
        private void SetToDownloadPause()
        {
            this.DownloadButtonViewModel.Visibility = Visibility.Visible;
            this.DownloadButtonViewModel.IsDownloading = false;
            this.DownloadButtonViewModel.IsEnabled = true;
        }
        /// <summary>
        /// Calls the base OnConditionUnMatched directly, not this class's override. Resources and
        /// the labels therefore stay loaded, and the re-enabled button retries with the same files.
        /// </summary>
        private void SetToDownloadFail()
        {
            this.DownloadButtonViewModel.Visibility = Visibility.Visible;
            this.DownloadButtonViewModel.IsDownloading = false;
            this.DownloadButtonViewModel.IsEnabled = true;
            this.ErrorText = "Download failed";
            base.OnConditionUnMatched(this, null);
        }

        /// <summary>
        /// The step's content is shown only when the loaded set has a ROM resource; a set without
        /// one keeps it collapsed.
        /// </summary>
        public override void Show()
        {
            if (Resources != null && Resources.RomResource != null)
            {
                this.RootContainerVisibility = Visibility.Visible;
            }
            else
            {
                this.RootContainerVisibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Only Resources and the root visibility are reset. The button state and labels keep their
        /// values until the next match or unmatch.
        /// </summary>
        public override void Reset()
        {
            this.Resources = null;
            this.RootContainerVisibility = Visibility.Collapsed;
        }

        public RelayCommand DownloadCommand {
            get;
            private set;
        }
        /// <summary>
        /// Takes the same path as the button's click command. The null parameter is never read by
        /// the click handler.
        /// </summary>
        private void DownloadCommandHandler()
        {
            this.DownloadButtonClickCommandHandler(null);
        }
    }
}
