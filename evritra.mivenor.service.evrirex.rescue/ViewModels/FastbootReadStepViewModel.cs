/*
 * Reads device parameters in fastboot mode and turns them into a resource request for the matching
 * steps. Run registers the instance as a message handler and starts the fastboot read use case. Do
 * receives the results with a data or step tag. On data, the values are normalized and stored in
 * the shared rescue info, then checked for required parameters and for a model name matching the
 * selected model. The remaining values are copied into the request held in Tag, and condition
 * matched is raised. The step message unregisters the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.lang;
using evritra.mivenor.service.framework.smartdevice;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.mivenor.service.evrirex.rescue.Business.Message;
using evritra.mivenor.service.evrirex.rescue.common;
using evritra.themes.generic;
using evritra.mivenor.service.evrirex.rescue.Unity;
using System.Collections;
using evritra.mivenor.service.evrirex.rescue.Manager;
using evritra.mivenor.service.evrirex.rescue.Entity.Contract;
using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    public class FastbootReadStepViewModel : ResourceMatchingStepViewModel, IMessageHandler
    {
        private UpdateMainViewModel m_mainViewModel;
        /// <summary>
        /// Expects a ResourceMatchingStepHostViewModel; any other type leaves the field null.
        /// </summary>
        public FastbootReadStepViewModel(UpdateMainViewModel mainViewModel, RescueStepViewModel stepViewModel)
        {
            m_mainViewModel = mainViewModel;
            _ResourceMatchingStepViewModel = stepViewModel as ResourceMatchingStepHostViewModel;
        }

        #region method

        /// <summary>
        /// Messages for any other use case are ignored.
        /// </summary>
        public void Do(string tag, object content)
        {
            RecipeMessage message = (RecipeMessage)content;
            if (message.UseCase == UseCase.EVRIREX_Read_Fastboot)
            {
                if ("data" == tag)
                {
                    try
                    {
                        ResourceRequestModel requestParams = Tag as ResourceRequestModel;
                        SortedList<string, string> readInfo = message.Message as SortedList<string, string>;
                        // The version is trimmed before GetFastBootFlashInfo runs, so the shared
                        // info stores the trimmed value.
                        ProcessFsgVersion(readInfo);
                        SyncRescueFlashInfo.CurrentInfo.GetFastBootFlashInfo(readInfo);
                        string modelName = string.Empty;
                        readInfo.TryGetValue("modelName", out modelName);
                        SyncRescueFlashInfo.CurrentInfo.rescueInfo.ModelName = modelName;
                        // When required parameters are missing, the user has already been told and
                        // the selection reset, so no request is raised.
                        if (!ModelParamsReadCheck())
                        {
                            return;
                        }
                        // A mismatch ends this pass whatever the user answers. Apply switches the
                        // combo boxes to the detected model, and decline clears the selection.
                        if (ModelNameCheck(modelName))
                        {
                            return;
                        }
                        string imeiString = string.Empty;
                        readInfo.TryGetValue("imei", out imeiString);
                        // The IMEI is kept only in the rescue info. Removing it from readInfo
                        // keeps it out of the request parameters below.
                        if (!string.IsNullOrEmpty(imeiString))
                        {
                            readInfo.Remove("imei");
                            SyncRescueFlashInfo.CurrentInfo.rescueInfo.IMEI = imeiString;
                        }
                        foreach (KeyValuePair<string, string> pair in readInfo)
                        {
                            if ("serialno".Equals(pair.Key))
                                continue;
                            requestParams.AddParameter(pair.Key, pair.Value);
                        }
                        // Condition matched is raised on the plugin's main dispatcher.
                        Plugin.MainDispatcher.Invoke(new Action(() =>
                        {
                            base.OnConditionMatched(this, new ConditionMatchedEventArgs(requestParams));
                        }));
                    }
                    catch (Exception ex)
                    {
                        RescueFlashContext.SingleInstance.Logger.Error("Fastboot read step view model", ex);
                    }
                }
                else if ("step" == tag)
                {
                    if (message.StepName == UseCase.EVRIREX_Read_Fastboot.ToString())
                    {
                        // Unregisters once the read use case reports its step. An Unknown or
                        // Canceled result also clears the model selection so the user must pick
                        // again.
                        MessageHandlerHelper.Instance.Remove(this);
                        if (message.OverallResult == Result.Unknown || message.OverallResult == Result.Canceled)
                        {
                            Plugin.MainDispatcher.Invoke(new Action(() =>
                            {
                                _ResourceMatchingStepViewModel.DeviceModelStepViewModel.ComboBoxSelectedValue = null;
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// _platform is stored and the handler registered before the runner starts, because Do
        /// depends on both when the use case reports.
        /// </summary>
        public void Run(string recipe, string platform)
        {
            _platform = platform;
            MessageHandlerHelper.Instance.Add(this);

            UseCaseRunner runner = new UseCaseRunner();
            //跳转判断对话框不需要逻辑处理使用Plugin默认的消息框
            MessageBoxHelper.Instance.Message = Messagebox.Instance;
            runner.Run(UseCase.EVRIREX_Read_Fastboot, FlashContext.SingleInstance.DeviceManager.CurrentDevice, recipe, null, true);
        }

        /// <summary>
        /// Shows a message listing the missing parameters when the check names them, or a generic
        /// one otherwise. It then resets the model step and the main view model.
        /// </summary>
        private bool ModelParamsReadCheck()
        {
            string missParams = null;
            if (!SyncRescueFlashInfo.CurrentInfo.ModelFastbootParamsReadCheck(out missParams, _platform))
            {
                string msg = StaticResourceContent.SingleInstance.RESCUE_FASTBOOT_PARAMS_INCOMPLETE;
                if (missParams != null)
                {
                    msg = string.Format("The device missed [{0}]. Please contact after-sales service to rewrite.", missParams);
                }
                Messagebox.Instance.MessageBoxOneButton(string.Empty, msg, "OK", null);
                Plugin.MainDispatcher.Invoke(new Action(() =>
                {
                    _ResourceMatchingStepViewModel.DeviceModelStepViewModel.Reset();
                    m_mainViewModel.ResetToNoStart();
                }));
                return false;
            }
            return true;
        }

        ResourceMatchingStepHostViewModel _ResourceMatchingStepViewModel;

        private string _platform;

        /// <summary>
        /// 型号的核对
        /// </summary>
        /// <returns>型号是否不一致</returns>
        private bool ModelNameCheck(string modelname)
        {
            // The detected name is compared, case-sensitively, with the text of the selected model
            // item. It returns true when they differ.
            ListBoxItemViewModel itemvm = _ResourceMatchingStepViewModel.DeviceModelStepViewModel.Content as ListBoxItemViewModel;
            if (modelname != itemvm.ItemText)
            {
                if (Messagebox.Instance.MessageBoxOneButton(string.Empty,
                    string.Format(LangTranslation.Translate(StaticResourceContent.SingleInstance.RESCUE_FASTBOOT_DEVICE_CONFIRM), modelname),
                    "Apply detected info.", null) == 1)
                {
                    _ResourceMatchingStepViewModel.ProductStepViewModel.ResetMarketNameComboBoxValue(modelname);
                    _ResourceMatchingStepViewModel.DeviceModelStepViewModel.ResetModelNameComboBoxValue(_ResourceMatchingStepViewModel.ProductStepViewModel.GetModelNameSet(modelname), modelname);
                    return true;
                }
                else
                {
                    Plugin.MainDispatcher.Invoke(new Action(() =>
                    {
                        _ResourceMatchingStepViewModel.DeviceModelStepViewModel.ComboBoxSelectedValue = null;
                    }));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Unless _platform equals the compared literal, ignoring case, a version containing a
        /// space keeps only the text after the first space. For example, a value like "X 1.2"
        /// becomes "1.2".
        /// </summary>
        private void ProcessFsgVersion(SortedList<string, string> infos)
        {
            string sVersion = string.Empty;
            infos.TryGetValue("fsgVersion", out sVersion);
            if (!"Samsung".Equals(_platform, StringComparison.CurrentCultureIgnoreCase)
                && !string.IsNullOrEmpty(sVersion) && sVersion.Contains(" "))
            {
                sVersion = sVersion.Substring(sVersion.IndexOf(' ') + 1);
                infos["fsgVersion"] = sVersion;
            }
        }
        #endregion

        #region IHandle 成员

        /// <summary>
        /// Created once per process in the static constructor, so every instance reports the same
        /// HandlerID.
        /// </summary>
        static volatile string _GUID;

        static FastbootReadStepViewModel()
        {
            Guid g = Guid.NewGuid();
            _GUID = g.ToString("N");
        }

        public string HandlerID
        {
            get { return _GUID; }
        }

        #endregion
    }
}
