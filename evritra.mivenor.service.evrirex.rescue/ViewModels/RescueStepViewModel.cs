/*
 * Base of a wizard step: bindable state, a list of choices, a cache, and a link to the following
 * step through NextStep. Setting NextStep subscribes the next step's handlers to this step's
 * ConditionMatched and ConditionUnmatched events. A met condition therefore reaches the next
 * step's PrevStepMatchedHandler, and an unmet one travels down the whole chain. Subclasses
 * override LoadDatasAsyncTaskProcesser to load data in the background,
 * SelectionChangedCommandHandler to handle a choice, and PrevStepMatchedHandler to react to the
 * step before.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using evritra.themes.generic.Command;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    /// <summary>
    /// One step of the rescue wizard: a choice or a piece of work whose condition, once met, hands
    /// its content to the next step.
    /// </summary>
    public class RescueStepViewModel : RescueViewModelBase, IDisposable
    {
        private Visibility _nextStepIconVisibility = Visibility.Visible;
        private string _tipsTitle;
        private string _comboBoxWatermark;
        private object _tipsContent;
        private bool _isLastStep;
        /// <summary>
        /// Each step starts hidden and becomes visible only through Show.
        /// </summary>
        private Visibility _rootContainerVisibility = Visibility.Collapsed;
        private object _content;
        private bool _isDataLoading;
        private bool _isEnabled = true;
        private object _comboBoxSelectedValue;
        private RescueStepViewModel _nextStep;

        /// <summary>
        /// The list, cache and command are created only here, so bindings can hold on to them.
        /// </summary>
        public RescueStepViewModel()
        {
            StepComboBoxItemSource = new ObservableCollection<ListBoxItemViewModel>();
            Cache = new Dictionary<string, object>();
            // The command and the ComboBoxSelectedValue setter both lead to
            // SelectionChangedCommandHandler, so a view may use either.
            SelectionChangedCommand = new RelayCommand(SelectionChangedCommandHandler);
        }

        public event EventHandler<ConditionMatchedEventArgs> ConditionMatched;

        public event EventHandler ConditionUnmatched;

        public ObservableCollection<ListBoxItemViewModel> StepComboBoxItemSource { get; private set; }

        /// <summary>
        /// What the step has loaded, by key.
        /// </summary>
        public Dictionary<string, object> Cache { get; private set; }

        public ICommand SelectionChangedCommand { get; private set; }

        public Visibility NextStepIconVisibility
        {
            get { return _nextStepIconVisibility; }
            set
            {
                _nextStepIconVisibility = value;
                OnPropertyChanged("NextStepIconVisibility");
            }
        }

        public string TipsTitle
        {
            get { return _tipsTitle; }
            set
            {
                _tipsTitle = value;
                OnPropertyChanged("TipsTitle");
            }
        }

        public string ComboBoxWatermark
        {
            get { return _comboBoxWatermark; }
            set
            {
                _comboBoxWatermark = value;
                OnPropertyChanged("ComboBoxWatermark");
            }
        }

        public object TipsContent
        {
            get { return _tipsContent; }
            set
            {
                _tipsContent = value;
                OnPropertyChanged("TipsContent");
            }
        }

        public bool IsLastStep
        {
            get { return _isLastStep; }
            set
            {
                _isLastStep = value;
                OnPropertyChanged("IsLastStep");
            }
        }

        public Visibility RootContainerVisibility
        {
            get { return _rootContainerVisibility; }
            set
            {
                _rootContainerVisibility = value;
                OnPropertyChanged("RootContainerVisibility");
            }
        }

        public object Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        public bool IsDataLoading
        {
            get { return _isDataLoading; }
            set
            {
                _isDataLoading = value;
                OnPropertyChanged("IsDataLoading");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// The item chosen in the step's list; a change is handled as the user's choice.
        /// </summary>
        public object ComboBoxSelectedValue
        {
            get { return _comboBoxSelectedValue; }
            set
            {
                // Compares references, so setting the same item again neither notifies nor runs
                // the handler.
                if (_comboBoxSelectedValue == value)
                {
                    return;
                }
                _comboBoxSelectedValue = value;
                OnPropertyChanged("ComboBoxSelectedValue");
                // Runs after the field and the notification are updated, so the handler sees the
                // new value. It runs for null as well.
                SelectionChangedCommandHandler(value);
            }
        }

        /// <summary>
        /// The step that follows: it hears this step's condition met, and no longer met.
        /// </summary>
        public RescueStepViewModel NextStep
        {
            get { return _nextStep; }
            set
            {
                // The old next step is unhooked first, so once replaced it no longer hears this
                // step's events.
                if (_nextStep != null)
                {
                    ConditionMatched -= _nextStep.PrevStepMatchedHandler;
                    ConditionUnmatched -= _nextStep.PrevStepUnmatchedHandler;
                }
                _nextStep = value;
                if (_nextStep != null)
                {
                    ConditionMatched += _nextStep.PrevStepMatchedHandler;
                    ConditionUnmatched += _nextStep.PrevStepUnmatchedHandler;
                }
            }
        }

        /// <summary>
        /// Loads the step's data away from the UI thread.
        /// </summary>
        public Task LoadDatasAsync(object[] parameter)
        {
            // Runs on a thread-pool thread. A loading exception is logged here instead of faulting
            // the returned task.
            return Task.Run(() =>
            {
                try
                {
                    LoadDatasAsyncTaskProcesser(parameter);
                }
                catch (Exception ex)
                {
                    evritra.mivenor.service.common.log.LogHelper.LogInstance.Error(GetType().Name + " failed to load its data", ex);
                }
            });
        }

        public virtual void SelectionChangedCommandHandler(object data)
        {
        }

        public virtual void Reset()
        {
            // The field is set directly, not through the property, so a reset does not run
            // SelectionChangedCommandHandler or raise match events.
            _comboBoxSelectedValue = null;
            OnPropertyChanged("ComboBoxSelectedValue");
            Content = null;
            TipsContent = null;
            // Visibility and the link to the next step stay as they are.
            StepComboBoxItemSource.Clear();
        }

        public virtual void Show()
        {
            RootContainerVisibility = Visibility.Visible;
        }

        public virtual void Dispose()
        {
            // Clearing NextStep unhooks the next step's handlers from this step's events.
            NextStep = null;
        }

        /// <summary>
        /// Empty by default, so a step that does not override it gets a task that does nothing.
        /// </summary>
        protected virtual void LoadDatasAsyncTaskProcesser(params object[] parameter)
        {
        }

        /// <summary>
        /// Empty by default, so a step that does not override it ignores the step before it being
        /// met.
        /// </summary>
        protected virtual void PrevStepMatchedHandler(object sender, ConditionMatchedEventArgs e)
        {
        }

        /// <summary>
        /// The step before no longer matches, so neither does this one: the unmatch goes on down
        /// the chain.
        /// </summary>
        private void PrevStepUnmatchedHandler(object sender, EventArgs e)
        {
            // Passes this step as the sender, so every step down the chain sees its direct
            // predecessor as sender, not the first step.
            OnConditionUnMatched(this, e);
        }

        protected virtual void OnConditionMatched(object sender, ConditionMatchedEventArgs e)
        {
            // Raising the event with no next step linked does nothing.
            ConditionMatched?.Invoke(sender, e);
        }

        protected virtual void OnConditionUnMatched(object sender, EventArgs e)
        {
            ConditionUnmatched?.Invoke(sender, e);
        }
    }
}
