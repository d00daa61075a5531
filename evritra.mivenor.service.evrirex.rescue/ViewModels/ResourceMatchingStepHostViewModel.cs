/*
 * Drives the cascade of selections that leads to a rescue resource. A product list and a device
 * model list come first. The product step is fed from a cache keyed by category and brand. The
 * chosen model then either starts a fastboot read or queries the server repeatedly. Each query
 * returns either a finished ROM resource or another parameter to ask for, and the latter becomes a
 * new ResourceMatchingStepViewModel appended to ResourceConditionSteps and linked through
 * NextStep. Two request models are kept: BaseResourceParams holds product-level values and
 * ResourceParams gathers model and step values. Deselecting anything upstream tears down
 * everything after it.
 */
using evritra.themes.generic.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using evritra.mivenor.service.evrirex.rescue.Business.Message;
using evritra.themes.generic.Command;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.evrirex.rescue.Unity;
using evritra.mivenor.service.evrirex.rescue.manager;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.smartdevice;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    public class ResourceMatchingStepHostViewModel : RescueStepViewModel
    {
        #region Fileds

        // Main workflow viewmodel
        private UpdateMainViewModel m_mainViewModel;

        #endregion

        #region Contructor
        /// <summary>
        /// The product step writes into BaseResourceParams while the model step and every dynamic
        /// step write into ResourceParams, so product choices survive a teardown that clears
        /// ResourceParams.
        /// </summary>
        public ResourceMatchingStepHostViewModel(UpdateMainViewModel mainViewModel)
        {
            m_mainViewModel = mainViewModel;
            ResourceParams = new ResourceRequestModel();
            BaseResourceParams = new ResourceRequestModel();
            ProductStepViewModel = new ProductStepViewModel(m_mainViewModel);
            ProductStepViewModel.Initialize(BaseResourceParams);
            ProductStepViewModel.ConditionMatched += ProductStepViewModel_ConditionMatched;
            ProductStepViewModel.ConditionUnmatched += ProductStepViewModel_ConditionUnmatched;

            DeviceModelStepViewModel = new ModelNameStepViewModel();
            DeviceModelStepViewModel.Initialize(ResourceParams);
            DeviceModelStepViewModel.ConditionMatched += DeviceModelStepViewModel_ConditionMatched;
            DeviceModelStepViewModel.ConditionUnmatched += DeviceModelStepViewModel_ConditionUnmatchedEx;
            
            ResourceConditionSteps = new ObservableCollection<ResourceMatchingStepViewModel>();
        }

        /// <summary>
        /// A cleared product choice invalidates the model, so the dynamic steps are torn down and
        /// the model list is reset on the UI dispatcher.
        /// </summary>
        private void ProductStepViewModel_ConditionUnmatched(object sender, EventArgs e)
        {
            Reset();
            Plugin.MainDispatcher.Invoke((Action)(() =>
            {
                DeviceModelStepViewModel.Reset();

            }));
        }

        private void ProductStepViewModel_ConditionMatched(object sender, ConditionMatchedEventArgs e)
        {
            Reset();
            string category = BaseResourceParams.GetParameter("category");
            string brandValue = BaseResourceParams.GetParameter("brandValue");
            string product = BaseResourceParams.GetParameter("marketName");
            // Same key scheme as LoadProductModelName: for category "Phone" and brand "Motorola"
            // the hash of "phonemotorola" is used, so this finds the list cached there; First
            // requires the chosen product to be one of its items.
            string cacheKey = (category + brandValue).ToLowerInvariant().GetHashCode().ToString();
            ListBoxItemViewModel firstItem = (Cache[cacheKey] as List<ListBoxItemViewModel>)
                .First(n => n.ItemText == product);
            // Each product item's Tag holds the models grouped under that market name, which
            // become the choices of the model step.
            List<DeviceModelInfoModel> modelinfoList = firstItem.Tag as List<DeviceModelInfoModel>;
            DeviceModelStepViewModel.LoadDatasAsync(new object[] { modelinfoList });
        }

        protected override void LoadDatasAsyncTaskProcesser(params object[] parameter)
        {
            Reset();
            // The lineup string is split on '-' with brand at index 1 and category at index 2,
            // e.g. "x-Motorola-Phone" gives brand "Motorola" and category "Phone"; fewer than
            // three segments throws.
            string[] lineups = parameter[0].ToString().Split(new char[] { '-' });
            string category = lineups[2];
            string brandValue = lineups[1];
            string productComboBoxWatermarkString = string.Empty;
            string modelNameComboBoxWatermarkString = string.Empty;
            // Only the Phone/Motorola pairing labels the two lists as model name and model number
            // (SKU); every other lineup uses product name and model name.
            if ("Phone".Equals(category) && "Motorola".Equals(brandValue))
            {
                productComboBoxWatermarkString = "Model name";
                modelNameComboBoxWatermarkString = "Model number (SKU)";
            }
            else
            {
                productComboBoxWatermarkString = "Product name";
                modelNameComboBoxWatermarkString = "Model name";
            }
            // Invoke is synchronous, so both lists are reset and relabelled before new products
            // are loaded into them.
            Plugin.MainDispatcher.Invoke((Action)(() =>
            {
                this.ProductStepViewModel.Reset();
                ProductStepViewModel.ComboBoxWatermark = productComboBoxWatermarkString;
                DeviceModelStepViewModel.Reset();
                DeviceModelStepViewModel.ComboBoxWatermark = modelNameComboBoxWatermarkString;

            }));
            BaseResourceParams.AddParameter("brandValue", brandValue);
            BaseResourceParams.AddParameter("category", category);
            LoadProductModelName(category, brandValue);
        }

        private void LoadProductModelName(string category, string brandValue)
        {
            List<ListBoxItemViewModel> products = new List<ListBoxItemViewModel>();
            string cacheKey = (category + brandValue).ToLowerInvariant().GetHashCode().ToString();
            // The lock keeps the cache check and the add as one step, so two loads for the same
            // key cannot both fetch and add.
            lock (this)
            {
                if (!Cache.ContainsKey(cacheKey))
                {
                    var productList = ResourceManager.SingleInstance.GetProducts(category, brandValue);
                    if (productList == null || productList.ModelList == null || productList.ModelList.Count == 0)
                    {
                        // An empty or missing result caches nothing and leaves the product list
                        // empty, so the next call for this lineup fetches again.
                        return;
                    }
                    // Groups models by market name and sorts by it, e.g. models with names A, B, A
                    // give items A (two models) and B (one model).
                    products = productList.ModelList.GroupBy(n => n.MarketName).Select(n =>
                    {
                        return new ListBoxItemViewModel
                        {
                            ItemText = n.Key,
                            Tag = n.ToList()
                        };
                    }).OrderBy(n => n.ItemText).ToList();
                    Cache.Add(cacheKey, products);
                }
                else
                {
                    products = Cache[cacheKey] as List<ListBoxItemViewModel>;
                }

                ProductStepViewModel.LoadDatasAsync(new object[] { products });
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// 资源请求参数（category（Pad、Phone）, brandValue, marketName（product name）, model,）
        /// </summary>
        public ResourceRequestModel ResourceParams { get; private set; }

        /// <summary>
        /// 资源请求参数（category（Pad、Phone）, brandValue, marketName（product name）, model,）
        /// </summary>
        public ResourceRequestModel BaseResourceParams { get; private set; }

        public ResourceResponseModel ResourceResponse { get; private set; }

        public ModelNameStepViewModel DeviceModelStepViewModel { get; set; }

        public ProductStepViewModel ProductStepViewModel { get; set; }

        /// <summary>
        /// 读取fastboot
        /// </summary>
        public FastbootReadStepViewModel FastbootReadStepViewModel { get; set; }

        /// <summary>
        /// Tail of the chain of dynamic steps; the next generated step is linked from it through
        /// NextStep.
        /// </summary>
        public ResourceMatchingStepViewModel LastStep { get; set; }

        public ObservableCollection<ResourceMatchingStepViewModel> ResourceConditionSteps { get; set; }

        /// <summary>
        /// Set from the selected model and used both to pick the driver type and as an argument to
        /// the fastboot read.
        /// </summary>
        public string PlatForm { get; set; }

        #endregion

        #region Resource Match Methods

        /// <summary>
        /// Driver choice: a model with ReadSupport gets FASTBOOT, otherwise an "MTK" platform
        /// (case-insensitive) gets MTK, and anything else gets RND. The driver is installed before
        /// matching continues.
        /// </summary>
        private void DeviceModelStepViewModel_ConditionMatched(object sender, ConditionMatchedEventArgs e)
        {
            var deviceModel = (e.Content as ListBoxItemViewModel).Tag as DeviceModelInfoModel;
            base.IsDataLoading = true;
            PlatForm = deviceModel.PlatForm;
            DriverType driverType = DriverType.RND;
            if (deviceModel.ReadSupport)
            {
                driverType = DriverType.FASTBOOT;
            }
            else if ("MTK".Equals(this.PlatForm, StringComparison.CurrentCultureIgnoreCase))
            {
                driverType = DriverType.MTK;
            }
            else
            {
                driverType = DriverType.RND;
            }
            DriverInstall(driverType);
            // Read-capable models start a fastboot read from their recipe; others go straight to
            // server-driven matching with ResourceParams.
            if (deviceModel.ReadSupport)
            {
                LoadFastbootInfos(deviceModel.ModelName);
            }
            else
            {
                ReadNotSupportResourcesMatching();
            }
            IsDataLoading = false;
        }

        private void DeviceModelStepViewModel_ConditionUnmatchedEx(object sender, EventArgs e)
        {
            DeviceModelStepViewModel_ConditionUnmatched(sender, e);
        }

        /// <summary>
        /// Full teardown, also used by Reset and before a fastboot read. Each dynamic step is
        /// unsubscribed and disposed on the host dispatcher before the collection is cleared.
        /// LastStep is dropped so a new chain starts fresh. The fastboot step is disposed, the
        /// request is cleared, and an unmatched event is raised with whatever args came in, which
        /// may be null.
        /// </summary>
        private void DeviceModelStepViewModel_ConditionUnmatched(object sender, EventArgs e)
        {
            HostProxy.SingleInstance.CurrentDispatcher.Invoke((Action)(() =>
            {
                foreach (ResourceMatchingStepViewModel item in this.ResourceConditionSteps)
                {
                    item.ConditionMatched -= StepConditionMatchedHandler;
                    item.ConditionUnmatched -= StepConditionUnmatchedHandler;
                    item.Dispose();
                }
                this.ResourceConditionSteps.Clear();
            }));
            LastStep = null;

            if (this.FastbootReadStepViewModel != null)
            {
                this.FastbootReadStepViewModel.ConditionMatched -= FastbootReadStepViewModel_ConditionMatched;
                this.FastbootReadStepViewModel.ConditionUnmatched -= FastbootReadStepViewModel_ConditionUnmatched;
                this.FastbootReadStepViewModel.Dispose();
                this.FastbootReadStepViewModel = null;
            }

            ResourceParams?.Clear();
            NextStep?.Reset();
            OnConditionUnMatched(this, e);
        }

        /// <summary>
        /// Each matched dynamic step triggers another query with the now larger ResourceParams,
        /// which either ends matching or appends one more step.
        /// </summary>
        private void StepConditionMatchedHandler(object sender, ConditionMatchedEventArgs e)
        {
            ReadNotSupportResourcesMatching();
        }

        /// <summary>
        /// For a chain A→B→C where A is deselected, B and C leave the collection and A becomes
        /// LastStep, so the next query's step is linked after A in place of B.
        /// </summary>
        private void StepConditionUnmatchedHandler(object sender, EventArgs e)
        {
            ResourceMatchingStepViewModel stepViewModel = sender as ResourceMatchingStepViewModel;
            if (stepViewModel != null && stepViewModel.NextStep != null)
            {
                IterateRemove(stepViewModel);

                LastStep = stepViewModel;
                NextStep?.Reset();

            }
            OnConditionUnMatched(this, new EventArgs());
        }

        /// <summary>
        /// Walks NextStep links recursively and removes every successor of the given step, but not
        /// the step itself, stopping at the first null link.
        /// </summary>
        public void IterateRemove(ResourceMatchingStepViewModel step)
        {
            if (step == null || step.NextStep == null)
            {
                return;
            }
            ResourceConditionSteps.Remove(step.NextStep as ResourceMatchingStepViewModel);
            IterateRemove(step.NextStep as ResourceMatchingStepViewModel);
        }

        private void FastbootReadStepViewModel_ConditionUnmatched(object sender, EventArgs e)
        {
            // The device model list is reset only when the message box returns 1.
            var key = Messagebox.Instance.MessageBox(StaticResourceContent.SingleInstance.RESCUE_FASTBOOT_CONDITION_UNMATCHED, string.Empty, ButtonStyle.One, new string[] { "OK" }, string.Empty, false);
            if (key == 1)
            {
                Plugin.MainDispatcher.Invoke((Action)(() =>
                {
                    DeviceModelStepViewModel.Reset();
                }));
            }
        }

        /// <summary>
        /// After a fastboot read, the request is sent without caching; only a response with a ROM
        /// resource counts as a match, and anything else shows the failure tip.
        /// </summary>
        private void FastbootReadStepViewModel_ConditionMatched(object sender, ConditionMatchedEventArgs e)
        {
            var requestParams = ResourceParams;
            var rescueResourceResponse = ResourceManager.SingleInstance.GetRescueResources(requestParams);
            if (rescueResourceResponse != null && rescueResourceResponse.RomResource != null)
            {
                OnConditionMatched(this, new ConditionMatchedEventArgs(rescueResourceResponse));
                return;
            }
            GetResourceConfigFailedTips();
        }

        /// <summary>
        /// A null response does nothing. A response with neither ParamProperty nor ParamValues is
        /// final and succeeds only with a ROM resource. Any other response asks for one more
        /// parameter.
        /// </summary>
        private void ReadNotSupportResourcesMatching()
        {
            var requestParams = ResourceParams;
            var rescueResourceResponse = this.LoadRescueResources(requestParams);
            if (rescueResourceResponse != null)
            {
                if (rescueResourceResponse.ParamProperty == null && rescueResourceResponse.ParamValues == null)
                {
                    if (rescueResourceResponse.RomResource == null)
                    {
                        GetResourceConfigFailedTips();
                        return;
                    }
                    else
                    {
                        SyncRescueFlashInfo.CurrentInfo.GetRescueFlashInfo(requestParams, rescueResourceResponse);
                    }
                    OnConditionMatched(this, new ConditionMatchedEventArgs(rescueResourceResponse));

                }
                else
                {
                    string propertyDescription = rescueResourceResponse.ParamProperty != null ?
                        rescueResourceResponse.ParamProperty.PropertyName : string.Empty;

                    // The property value becomes the step's parameter key and the property name
                    // its watermark; Tag points at the shared ResourceParams so the step's
                    // selection is written into the next query.
                    ResourceMatchingStepViewModel stepViewModel =
                        ResourceMatchingStepViewModelFactory.Create(rescueResourceResponse.ParamProperty?.PropertyValue, propertyDescription);
                    ResourceConditionSteps.Add(stepViewModel);
                    stepViewModel.Tag = ResourceParams;
                    stepViewModel.LoadDatasAsync(new object[] { rescueResourceResponse.ParamValues,
                            rescueResourceResponse.ParamProperty?.PropertyValue });
                    stepViewModel.ConditionMatched += StepConditionMatchedHandler;
                    stepViewModel.ConditionUnmatched += StepConditionUnmatchedHandler;
                    stepViewModel.Show();
                    if (LastStep != null)
                    {
                        LastStep.NextStep = stepViewModel;
                    }
                    LastStep = stepViewModel;
                }
            }
        }

        private ResourceResponseModel LoadRescueResources(ResourceRequestModel requestParams)
        {
            // Key is the hash of lowercased base parameters joined with the current request
            // parameters; only non-null responses are cached, so failed queries are retried.
            string checkCode = (BaseResourceParams.RequestParams.ToLowerInvariant() + requestParams.RequestParams).GetHashCode().ToString();
            ResourceResponseModel rescueResourceResponse = null;
            if (!Cache.ContainsKey(checkCode))
            {
                rescueResourceResponse = ResourceManager.SingleInstance.GetRescueResources(requestParams);
                if (rescueResourceResponse != null)
                {
                    Cache.Add(checkCode, rescueResourceResponse);
                }
            }
            else
            {
                rescueResourceResponse = Cache[checkCode] as ResourceResponseModel;
            }
            return rescueResourceResponse;
        }

        private void GetResourceConfigFailedTips()
        {
            Messagebox.Instance.MessageBox(StaticResourceContent.SingleInstance.RESCUE_FASTBOOT_CONDITION_UNMATCHED, string.Empty, ButtonStyle.One, new string[] { "OK" }, string.Empty, false);
            // After the message the whole workflow returns to its not-started state.
            m_mainViewModel.ResetToNoStart();
        }
        #endregion

        #region Methods

        private void ReadSupportResourcesMatching(string recipe)
        {
            // Clears any earlier dynamic or fastboot steps first so only one fastboot step is
            // subscribed at a time.
            DeviceModelStepViewModel_ConditionUnmatched(null, null);
            this.FastbootReadStepViewModel = new FastbootReadStepViewModel(m_mainViewModel, this);
            this.FastbootReadStepViewModel.Tag = ResourceParams;
            this.FastbootReadStepViewModel.ConditionMatched += FastbootReadStepViewModel_ConditionMatched;
            this.FastbootReadStepViewModel.ConditionUnmatched += FastbootReadStepViewModel_ConditionUnmatched;
            this.FastbootReadStepViewModel.Run(recipe, PlatForm);
        }

        public override void Reset()
        {
            DeviceModelStepViewModel_ConditionUnmatched(this, null);
        }

        /// <summary>
        /// Unlike Reset, also clears the selections in both the model and the product list.
        /// </summary>
        public void ResetAll()
        {
            Reset();
            DeviceModelStepViewModel.Reset();
            ProductStepViewModel.Reset();
        }


        private void LoadFastbootInfos(string modelName)
        {
            var modelInfo = ResourceManager.SingleInstance.GetRescueRecipeContent(modelName);
            // Without recipe content nothing is started and only a log line records it.
            if (modelInfo == null)
            {
                LogHelper.LogInstance.Info($"get modelnme: {modelName} recipe content is null");
                return;
            }
            string recipeContent = modelInfo.Recipe;
            ReadSupportResourcesMatching(recipeContent);
        }

        private void DriverInstall(DriverType driverType)
        {
            // Installs only when the check reports the driver missing; any message from the
            // installer is logged.
            if (DriversHelper.CheckDriverInstall(driverType) == false)
            {
                string tips;
                DriversHelper.InstallInfDriver(driverType, out tips);
                if (!string.IsNullOrEmpty(tips))
                {
                    LogHelper.LogInstance.Info(tips);
                }
            }
        }
        #endregion

    }
}
