/*
 * Implements one server-requested condition step and the factory that builds it. The host creates
 * the step through the factory, sets Tag to the shared ResourceRequestModel and loads it with the
 * allowed values and a tips key. Selecting a value raises unmatched and then matched. The
 * overrides keep the request in step with the choice, removing ParameterKey on unmatched and
 * adding it with SelectedValue on matched. Optional tips arrive as XAML text, are parsed on the
 * dispatcher, and have string resources whose keys start with "_k" translated.
 */
using evritra.mivenor.service.evrirex.rescue.common;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;
using evritra.themes.generic.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using evritra.mivenor.service.evrirex.rescue.Business;
using evritra.mivenor.service.common.log;
using System.Windows.Markup;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    public class ResourceMatchingStepViewModel : RescueStepViewModel
    {
        #region Properties

        public ResourceMatchingStepHostViewModel StepHost { get; protected set; }

        public string ParameterKey { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The watermark is translated only when the language service says translation is needed.
        /// The step starts marked as the last step with its root container collapsed.
        /// </summary>
        public void Initialize(string txtTips, object popTips, string stepName, string textBoxemptyTips, string parameterKey)
        {
            NextStepIconVisibility = Visibility.Hidden;
            TipsTitle = string.Empty;
            if (RescueFlashContext.SingleInstance.LanguageService.IsNeedTranslate())
            {
                ComboBoxWatermark = RescueFlashContext.SingleInstance.LanguageService.Translate(textBoxemptyTips);
            }
            else
            {
                ComboBoxWatermark = textBoxemptyTips;
            }
            
            TipsContent = null;
            IsLastStep = true;
            RootContainerVisibility = Visibility.Collapsed;
            ParameterKey = parameterKey;
        }

        /// <summary>
        /// A null selection is ignored. Otherwise unmatched is always raised first, removing the
        /// old parameter and letting the host prune later steps. Only a non-empty item text then
        /// sets SelectedValue and raises matched, e.g. choosing "X" for key "k" removes "k" and
        /// then adds k=X.
        /// </summary>
        public override void SelectionChangedCommandHandler(object data)
        {
            if (data == null)
            {
                return;
            }
            base.SelectionChangedCommandHandler(data);
            Content = data;
            ListBoxItemViewModel listItem = data as ListBoxItemViewModel;
            OnConditionUnMatched(this, new EventArgs());
            if (listItem != null && !string.IsNullOrEmpty(listItem.ItemText))
            {
                SelectedValue = listItem.ItemText;
                OnConditionMatched(this, new ConditionMatchedEventArgs(listItem));
            }
        }

        /// <summary>
        /// Expects parameter[0] to be a list of strings and parameter[1] the tips key. Items use
        /// the same string as text and Tag, and are added sorted on the UI dispatcher.
        /// </summary>
        protected override void LoadDatasAsyncTaskProcesser(params object[] parameter)
        {
            List<string> conditionItems = parameter[0] as List<string>;
            string tipsStoreKey = Convert.ToString(parameter[1]);
            List<ListBoxItemViewModel> listBoxItems = new List<ListBoxItemViewModel>();
            foreach (string item in conditionItems)
            {
                listBoxItems.Add(new ListBoxItemViewModel() { ItemText = item, Tag = item });
            }
            Plugin.MainDispatcher.Invoke((Action)(() =>
            {
                listBoxItems.OrderBy(n => n.ItemText).ToList().ForEach(n =>
                {
                    StepComboBoxItemSource.Add(n);
                });
            }));
            // Tips can come back both from the return value and from the callback, and both go
            // through SetTips.
            StepTipsResponseModel tips = StepTipsResource.SingleInstance.BeginLoad(tipsStoreKey, (returnKey, returnTips) =>
                {
                    SetTips(returnKey, returnTips);
                });
            if (tips != null)
            {
                SetTips(tipsStoreKey, tips);
            }
        }

        /// <summary>
        /// Empty tips are ignored. Parsing runs asynchronously on the dispatcher. A parse failure
        /// is logged and leaves TipsContent unchanged, and the title is translated only when
        /// TipsContent is set.
        /// </summary>
        private void SetTips(string key, StepTipsResponseModel tips)
        {
            if (tips == null || string.IsNullOrEmpty(tips.TipsContent))
            {
                return;
            }

            RescueFlashContext.SingleInstance.CurrentDispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    FrameworkElement tipFrameworkElement = (FrameworkElement)XamlReader.Parse(tips.TipsContent);
                    if (RescueFlashContext.SingleInstance.LanguageService.IsNeedTranslate())
                    {
                        ResourceDictionary resource = tipFrameworkElement.Resources;
                        foreach (var obj in resource.Keys)
                        {
                            if (obj.GetType().Equals(typeof(string)) && obj.ToString().StartsWith("_k"))
                            {
                                resource[obj] = RescueFlashContext.SingleInstance.LanguageService.Translate(resource[obj].ToString());
                            }
                        }
                    }
                    TipsContent = tipFrameworkElement;
                }
                catch (Exception ex)
                {
                    LogHelper.LogInstance.Error<ResourceMatchingStepViewModel>(string.Format("Convert tip content to xaml instance throw excpetion:{0}{1}{2}",
                        tips.TipsContent, Environment.NewLine, ex.ToString()));
                }
                if (TipsContent != null)
                {
                    TipsTitle = RescueFlashContext.SingleInstance.LanguageService.Translate(tips.TipsTitle);
                }

            }), new object[] { });
        }

        public string SelectedValue { get; set; }

        /// <summary>
        /// Both overrides need Tag to be a ResourceRequestModel whenever ParameterKey is non-empty.
        /// </summary>
        protected override void OnConditionUnMatched(object sender, EventArgs e)
        {
            base.OnConditionUnMatched(sender, e);
            ResourceRequestModel requestModel = Tag as ResourceRequestModel;
            if (!string.IsNullOrEmpty(ParameterKey))
            {
                requestModel.RemoveParameter(ParameterKey);
            }
        }

        /// <summary>
        /// The parameter is added before the base raises the event, so the host's handler queries
        /// with the new value already in the request.
        /// </summary>
        protected override void OnConditionMatched(object sender, ConditionMatchedEventArgs e)
        {
            ResourceRequestModel requestModel = Tag as ResourceRequestModel;
            if (!string.IsNullOrEmpty(ParameterKey))
            {
                requestModel.AddParameter(ParameterKey, SelectedValue);
            }
            base.OnConditionMatched(sender, e);
        }

        #endregion
    }

    public class ResourceMatchingStepViewModelFactory
    {
        /// <summary>
        /// propertyName becomes the step's ParameterKey and txtEmptyTips its watermark.
        /// </summary>
        public static ResourceMatchingStepViewModel Create(string propertyName, string txtEmptyTips)
        {
            ResourceMatchingStepViewModel stepViewModel = new ResourceMatchingStepViewModel();
            stepViewModel.Initialize(string.Empty, null, string.Empty, txtEmptyTips, propertyName);
            return stepViewModel;
        }
    }
}
