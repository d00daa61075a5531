/*
 * Fills the step's list with models sorted by name and keeps the request's "modelName" parameter
 * in line with the chosen item. The models come either from the step's background load or from
 * ResetModelNameComboBoxValue, which picks the phone's own model. Both paths fill the list on the
 * UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    /// <summary>
    /// The model step: the models of the chosen product; the chosen one's ModelName is the
    /// "modelName" of the resource request.
    /// </summary>
    public class ModelNameStepViewModel : RescueStepViewModel
    {
        private ResourceRequestModel m_requestParams;
        /// <summary>
        /// True only while ResetModelNameComboBoxValue makes the choice, so ManualSet is false for
        /// a model taken from the phone.
        /// </summary>
        private bool settingDetected;

        public void Initialize(ResourceRequestModel requestParams)
        {
            m_requestParams = requestParams;
        }

        protected override void LoadDatasAsyncTaskProcesser(params object[] parameter)
        {
            List<DeviceModelInfoModel> models = parameter[0] as List<DeviceModelInfoModel>;
            Plugin.MainDispatcher.Invoke((Action)(() => Fill(models)));
        }

        public override void SelectionChangedCommandHandler(object data)
        {
            ListBoxItemViewModel item = data as ListBoxItemViewModel;
            // Any earlier choice is cleared first, and later steps hear the unmatch, even when the
            // new item is null.
            if (Content != null)
            {
                Content = null;
                m_requestParams.RemoveParameter("modelName");
                OnConditionUnMatched(this, EventArgs.Empty);
            }
            if (item == null)
            {
                return;
            }
            Content = item;
            UpdateMainViewModel.ManualSet = !settingDetected;
            m_requestParams.AddParameter("modelName", ((DeviceModelInfoModel)item.Tag).ModelName);
            OnConditionMatched(this, new ConditionMatchedEventArgs(item));
        }

        /// <summary>
        /// Shows these models and chooses the one named, as the phone reported it.
        /// </summary>
        public void ResetModelNameComboBoxValue(List<DeviceModelInfoModel> models, string modelName)
        {
            Plugin.MainDispatcher.Invoke((Action)(() =>
            {
                Fill(models);
                settingDetected = true;
                // Setting this runs SelectionChangedCommandHandler at once, while settingDetected
                // is still true. With no item of that name the value is null and the handler only
                // clears.
                ComboBoxSelectedValue = StepComboBoxItemSource.FirstOrDefault(n => n.ItemText == modelName);
                settingDetected = false;
            }));
        }

        private void Fill(List<DeviceModelInfoModel> models)
        {
            StepComboBoxItemSource.Clear();
            models.OrderBy(n => n.ModelName).ToList().ForEach(n => StepComboBoxItemSource.Add(new ListBoxItemViewModel { ItemText = n.ModelName, Tag = n }));
            Show();
        }
    }
}
