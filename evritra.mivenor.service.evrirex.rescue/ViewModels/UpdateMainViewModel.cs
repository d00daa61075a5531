using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.evrirex.rescue.manager;
using evritra.themes.generic.ViewModels;
using Newtonsoft.Json.Linq;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    /// <summary>
    /// The rescue wizard: brand, then the resource matching step (product, model, the phone's
    /// reading or extra parameters), then the download step, then the rescue step, each handing
    /// its result to the next.
    /// </summary>
    public class UpdateMainViewModel : RescueViewModelBase
    {
        private string _tipsInfo;
        private bool _rescueTipsVisibility;
        private ListBoxItemViewModel _selectedBrand;

        public UpdateMainViewModel()
        {
            Brands = new ObservableCollection<ListBoxItemViewModel>();
            RescueTips = new ObservableCollection<OKCancelViewModel>();
            ResourceMatchingStepViewModel = new ResourceMatchingStepHostViewModel(this);
            DownloadStepViewModel = new DownloadStepViewModel(this);
            DownloadStepViewModel.Initialize();
            RescuingStepViewModel = new RescuingStepViewModel(this);
            RescuingStepViewModel.Initialize(ResourceMatchingStepViewModel);
            ResourceMatchingStepViewModel.NextStep = DownloadStepViewModel;
            DownloadStepViewModel.NextStep = RescuingStepViewModel;
        }

        /// <summary>
        /// True when the user chose the model, false when it was taken from the phone.
        /// </summary>
        public static bool ManualSet { get; set; }

        /// <summary>
        /// The brands of the rescue catalogue; Tag is "x-brand-category", as the matching step
        /// reads it.
        /// </summary>
        public ObservableCollection<ListBoxItemViewModel> Brands { get; private set; }

        public ListBoxItemViewModel SelectedBrand
        {
            get { return _selectedBrand; }
            set
            {
                _selectedBrand = value;
                OnPropertyChanged("SelectedBrand");
                if (value != null)
                {
                    ResourceMatchingStepViewModel.LoadDatasAsync(new object[] { value.Tag });
                }
            }
        }

        public ResourceMatchingStepHostViewModel ResourceMatchingStepViewModel { get; private set; }

        public DownloadStepViewModel DownloadStepViewModel { get; private set; }

        public RescuingStepViewModel RescuingStepViewModel { get; private set; }

        public string TipsInfo
        {
            get { return _tipsInfo; }
            set
            {
                _tipsInfo = value;
                OnPropertyChanged("TipsInfo");
            }
        }

        public ObservableCollection<OKCancelViewModel> RescueTips { get; private set; }

        public bool RescueTipsVisibility
        {
            get { return _rescueTipsVisibility; }
            set
            {
                _rescueTipsVisibility = value;
                OnPropertyChanged("RescueTipsVisibility");
            }
        }

        public void ClearStepTips()
        {
            RescueTips.Clear();
        }

        /// <summary>
        /// Back to the start of the wizard, with the brand kept.
        /// </summary>
        public void ResetToNoStart()
        {
            ResourceMatchingStepViewModel.ResetAll();
            DownloadStepViewModel.Reset();
            RescuingStepViewModel.Reset();
            TipsInfo = string.Empty;
            ClearStepTips();
            if (_selectedBrand != null)
            {
                ResourceMatchingStepViewModel.LoadDatasAsync(new object[] { _selectedBrand.Tag });
            }
        }

        /// <summary>
        /// Loads the brands from the rescue catalogue and chooses the first.
        /// </summary>
        public override void LoadData()
        {
            Task.Run(() =>
            {
                JToken categories = ResourceManager.SingleInstance.GetCategoryBrands() as JToken;
                if (categories == null)
                {
                    LogHelper.LogInstance.Info("The rescue catalogue gave no brands");
                    return;
                }
                Plugin.MainDispatcher.Invoke((Action)(() =>
                {
                    Brands.Clear();
                    foreach (JToken category in categories)
                    {
                        foreach (JToken brand in category["brands"])
                        {
                            Brands.Add(new ListBoxItemViewModel
                            {
                                ItemText = string.Format("{0} {1}", brand["Key"], category["category"]),
                                Tag = string.Format("x-{0}-{1}", brand["Value"], category["category"])
                            });
                        }
                    }
                    if (Brands.Count > 0)
                    {
                        SelectedBrand = Brands[0];
                    }
                }));
            });
        }
    }
}
