/*
 * View model for a page with two identically styled buttons. Each click passes a ChangeView
 * command naming a target view to the frame callback supplied by the owner, then logs a custom
 * analytics event through Plugin.Tracker. The two button setups differ only in their click
 * handler.
 */
using System;
using System.Dynamic;
using evritra.themes.generic.ViewModels;
using System.Windows.Media;
using System.Windows;
using evritra.themes.generic.Command;
using GoogleAnalytics;

namespace evritra.mivenor.service.evrirex.flash.ViewModels
{
    public class FlashForkViewModel : ViewModelBase
    {
        private readonly Action<string, Object> frameCallback;

        public FlashForkViewModel(Action<string, Object> frameCallback)
        {
            this.frameCallback = frameCallback;
            // FontSizeConverter turns the 9pt string into device-independent pixels: 9 points × 96
            // / 72 = 12.
            FontSizeConverter fontSizeConverter = new FontSizeConverter();

            VibeFlashButtonViewModel = new ButtonViewModel()
            {
                Background = new SolidColorBrush(Color.FromRgb(229, 148, 5)),
                MouseOverBackground = new SolidColorBrush(Color.FromRgb(155, 90, 4)),
                Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255)),
                FontSize = Convert.ToDouble(fontSizeConverter.ConvertFromString("9pt")),
                ClickCommand = new RelayCommand(VibeFlashButtonClickCommandHandler)
            };
            RescueButtonViewModel = new ButtonViewModel()
            {
                Background = new SolidColorBrush(Color.FromRgb(229, 148, 5)),
                MouseOverBackground = new SolidColorBrush(Color.FromRgb(155, 90, 4)),
                Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255)),
                FontSize = Convert.ToDouble(fontSizeConverter.ConvertFromString("9pt")),
                ClickCommand = new RelayCommand(RescueButtonClickCommandHandler)
            };
        }
        public ButtonViewModel VibeFlashButtonViewModel { get; set; }
        private void VibeFlashButtonClickCommandHandler(object parameter)
        {
            // The command is an ExpandoObject, so the receiver reads Method and Parameter
            // dynamically; the first callback argument is always empty here.
            dynamic command = new ExpandoObject();
            command.Method = "ChangeView";
            command.Parameter = "VibFlash";
            frameCallback(string.Empty, command);

            // Plugin.Tracker is static and set in the Plugin constructor, so this handler needs a
            // Plugin to have been created first; the event value is zero.
            Plugin.Tracker.Send(HitBuilder.CreateCustomEvent(Plugin.Category, "goUpdateBtnClick", "go update button click", 0L).Build());
        }

        public ButtonViewModel RescueButtonViewModel { get; set; }
        private void RescueButtonClickCommandHandler(object parameter)
        {
            dynamic command = new ExpandoObject();
            command.Method = "ChangeView";
            command.Parameter = "RescueFlash";
            // Same command shape as the other handler, changed only in the view name RescueFlash
            // and the analytics action that follows.
            frameCallback(string.Empty, command);
            Plugin.Tracker.Send(HitBuilder.CreateCustomEvent(Plugin.Category, "goRescueBtnClick", "go rescue button click", 0L).Build());
        }

    }
}
