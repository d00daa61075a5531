/*
 * A WPF user control for the device-connect screen that carries a fixed view id and, when its
 * rescue button is clicked, asks the shared frame to switch to the rescue-flash view and then
 * sends an analytics event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using evritra.mivenor.service.evrirex.vibeflash.ControlsController;
using GoogleAnalytics;
using evritra.mivenor.service.evrirex.vibeflash.common;

namespace evritra.mivenor.service.evrirex.vibeflash.Controls
{
    /// <summary>
    /// DeviceConnect.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceConnect : UserControl, IViewBase, IDisposable
    {
        public DeviceConnect()
        {
            InitializeComponent();
            this.InitializeRes();
        }
        private void InitializeRes()
        {
            // Every instance gets this same constant id, set once at construction.
            this.StrViewId = "553E87B6-A496-45D7-B878-170918C9565A";
        }

        #region IViewBase 成员

        public string StrViewId
        {
            get;
            set;
        }

        /// <summary>
        /// Active, Reset and ExecuteBusiness have empty bodies, so these lifecycle calls change
        /// nothing on this control.
        /// </summary>
        public void Active()
        {
        }

        public void Reset()
        {
        }

        public void ExecuteBusiness()
        {
        }

        public object TagContent
        {
            get;
            set;
        }
        #endregion

        #region IDisposable 成员

        /// <summary>
        /// Dispose releases nothing, since the control holds no resources of its own.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        private void btnGoRescue_Click(object sender, RoutedEventArgs e)
        {
            // The request is an ExpandoObject, so Method and Parameter are dynamic members.
            dynamic dData = new System.Dynamic.ExpandoObject();
            dData.Method = "ChangeView";
            dData.Parameter = "RescueFlash";
            // The frame callback gets string.Empty as its first argument; the tracking event is
            // sent only after this call returns.
            VibeFlashContext.SingleInstance.FrameCallback(string.Empty, dData);
            ((SimpleTracker)Plugin.Tracker).Send(
                HitBuilder.CreateCustomEvent(Plugin.Category, "goRescueBtnClick", "go rescue button click", 0L).Build());
        }
    }
}
