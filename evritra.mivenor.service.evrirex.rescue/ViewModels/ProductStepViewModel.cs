/*
 * Fills the product step's list on the main dispatcher and keeps the chosen market name in the
 * shared request parameters. Each list item's Tag must be a List<DeviceModelInfoModel>, because
 * FindProduct casts it. Initialize must run before a selection arrives, since the selection
 * handler writes to m_requestParams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    /// <summary>
    /// The product step: the market names of the chosen brand, each holding its models.
    /// </summary>
    public class ProductStepViewModel : RescueStepViewModel
    {
        private readonly UpdateMainViewModel m_mainViewModel;
        private ResourceRequestModel m_requestParams;

        public ProductStepViewModel(UpdateMainViewModel mainViewModel)
        {
            m_mainViewModel = mainViewModel;
        }

        /// <summary>
        /// The chosen product is kept in these parameters as "marketName".
        /// </summary>
        public void Initialize(ResourceRequestModel requestParams)
        {
            m_requestParams = requestParams;
        }

        protected override void LoadDatasAsyncTaskProcesser(params object[] parameter)
        {
            List<ListBoxItemViewModel> products = parameter[0] as List<ListBoxItemViewModel>;
            // Plugin.MainDispatcher is the dispatcher captured when the plug-in created its
            // control.
            Plugin.MainDispatcher.Invoke((Action)(() =>
            {
                StepComboBoxItemSource.Clear();
                products.ForEach(n => StepComboBoxItemSource.Add(n));
                Show();
            }));
        }

        public override void SelectionChangedCommandHandler(object data)
        {
            ListBoxItemViewModel item = data as ListBoxItemViewModel;
            // An earlier choice is withdrawn first. Choosing A and then B raises unmatched for A,
            // then matched for B.
            if (Content != null)
            {
                Content = null;
                m_requestParams.RemoveParameter("marketName");
                OnConditionUnMatched(this, EventArgs.Empty);
            }
            // A null selection only withdraws the earlier choice.
            if (item == null)
            {
                return;
            }
            Content = item;
            m_requestParams.AddParameter("marketName", item.ItemText);
            OnConditionMatched(this, new ConditionMatchedEventArgs(item));
        }

        /// <summary>
        /// Chooses the product that holds this model.
        /// </summary>
        public void ResetMarketNameComboBoxValue(string modelName)
        {
            ListBoxItemViewModel product = FindProduct(modelName);
            // Nothing is selected when no product holds the model.
            if (product != null)
            {
                Plugin.MainDispatcher.Invoke((Action)(() => ComboBoxSelectedValue = product));
            }
        }

        /// <summary>
        /// The models of the product that holds this model; empty when no product does.
        /// </summary>
        public List<DeviceModelInfoModel> GetModelNameSet(string modelName)
        {
            ListBoxItemViewModel product = FindProduct(modelName);
            // The cast returns the product's own list rather than a copy.
            return product == null ? new List<DeviceModelInfoModel>() : (List<DeviceModelInfoModel>)product.Tag;
        }

        private ListBoxItemViewModel FindProduct(string modelName)
        {
            // Picks the first product with a model whose name equals modelName exactly, case
            // included. Returns null when there is none.
            return StepComboBoxItemSource.FirstOrDefault(p => ((List<DeviceModelInfoModel>)p.Tag).Any(m => m.ModelName == modelName));
        }
    }
}
