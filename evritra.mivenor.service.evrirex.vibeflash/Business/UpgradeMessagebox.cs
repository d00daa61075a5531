/*
 * Shows flashing-related popups on the UI dispatcher behind the host's mask layer, in three modes.
 * The progress-style overloads post window creation asynchronously and start the supplied work as
 * a task. They then poll on the caller's thread until the work finishes or the popup's view model
 * reports a non-OK result. The button overload blocks on a synchronous dispatcher call until its
 * modal dialog closes. The notice overload returns at once and signals an optional event when the
 * dialog closes. Images arrive as Base64-encoded XAML and are parsed into ImageSource values,
 * falling back to no image.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Windows.Media;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.smartdevice;
using evritra.mivenor.service.evrirex.flash.common;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.themes.generic;
using evritra.themes.generic.Component;
using evritra.themes.generic.Controls;
using evritra.themes.generic.ViewModels;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    /// <summary>
    /// 通过消息弹出框框架
    /// </summary>
    public class UpgradeMessagebox : IMessageBox
    {
        private static UpgradeMessagebox _instance;
        public static UpgradeMessagebox Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                return _instance = new UpgradeMessagebox();
            }
        }
        public string InputBox(string title, string text, bool collect = false)
        {
            return string.Empty;
        }
        /// <summary>
        /// Delegates to the event overload with no event, so nothing is signalled when the dialog
        /// closes.
        /// </summary>
        public void MessageBox(string title, string content)
        {
            AutoResetEvent _e = null; ;
            MessageBox(title, content, _e);
        }

        public int MessageBoxEx(string title, string content, string image, out Action action, Func<object, int> func, bool collect = false)
        {
            EvritraPopupWindow _win = null;
            // The returned action closes the popup on the UI thread. It reads the captured _win
            // when it runs, so calling it before the posted creation has run finds null and closes
            // nothing.
            action = new Action(() =>
            {
                HostProxy.SingleInstance.CurrentDispatcher.Invoke(new Action(() =>
                {
                    _win?.Close();
                }));
            });
            OKCancelViewModel _model = null;
            ImageSource _image = null;

            // BeginInvoke only queues the creation, so _model and _win stay null until the
            // dispatcher runs this code, and the polling loop below ignores them until then.
            HostProxy.SingleInstance.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                _image = String2ImageSource(image);

                _win = new DeviceOperationWindowModel().InitializeManualOKWindow(ButtonStyle.ZERO).CreateWindow(title, content, "", "", _image, out _model);
                HostProxy.SingleInstance.HostMaskLayerWrapper.New(_win, true, false, System.Windows.WindowStartupLocation.CenterOwner, HostMaskLayerWrapper.CloseMaskOperation.OperationAutomatic)
                            .ProcessWithMask(() =>
                            {
                                _win.Show();
                            });
            }));

            CancellationTokenSource _source = new CancellationTokenSource();
            // With a Func<object, int>, this call binds to the StartNew(function, state) overload,
            // so the token reaches func as its boxed state argument and func can watch it for
            // cancellation.
            var _asyncRet = Task.Factory.StartNew(func, _source.Token);

            while (!_asyncRet.IsCompleted)
            {
                // A non-OK result on the popup cancels the token and returns 0 without waiting for
                // func; otherwise the thread checks again every 500 ms.
                if (_model != null && !_model.IsOKResult)
                {
                    _source.Cancel();
                    return 0;
                }
                Thread.Sleep(500);
            }
            // This is reached only after the task completes, so Result does not block; if func
            // threw, the exception is rethrown here wrapped in an AggregateException.
            return _asyncRet.Result;
        }
        /// <summary>
        /// Returns immediately while the modal dialog runs on the dispatcher; waitevent, when
        /// given, is set after ShowDialog returns so another thread can wait for the notice to be
        /// dismissed.
        /// </summary>
        public void MessageBox(string title, string content, AutoResetEvent waitevent)
        {
            EvritraPopupWindow _win = null;
            OKCancelViewModel _model = null;
            HostProxy.SingleInstance.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                ImageSource _img = VibeFlashComponentResources.SingleInstance.GetResource("warryImage") as ImageSource;
                _win = new DeviceOperationWindowModel().InitializeManualOKWindowEx().CreateWindow(title, content, "", "OK", _img, out _model);
                HostProxy.SingleInstance.HostMaskLayerWrapper.New(_win, true, false, System.Windows.WindowStartupLocation.CenterOwner, HostMaskLayerWrapper.CloseMaskOperation.OperationPendent)
                            .ProcessWithMask(() =>
                            {
                                _win.ShowDialog();
                                waitevent?.Set();
                            });
            }));
        }
        public int MessageBox(string title, string content, string image, Func<object, bool> action, bool collect = false)
        {
            int res = 1;
            string show_title = title;
            string show_content = content;
            // Title and content are translated only when the language service reports that
            // translation is needed; otherwise they are shown as passed.
            if (FlashContext.SingleInstance.LanguageService.IsNeedTranslate())
            {
                show_title = FlashContext.SingleInstance.LanguageService.Translate(title);
                show_content = FlashContext.SingleInstance.LanguageService.Translate(content);
            }
            
            EvritraPopupWindow _win = null;
            OKCancelViewModel _model = null;
            FlashContext.SingleInstance.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                _win = new DeviceOperationWindowModel().InitializeManualOKWindow(ButtonStyle.ZERO).CreateWindow(show_title, show_content, "", "", String2ImageSource(image), out _model);
                HostProxy.SingleInstance.HostMaskLayerWrapper.New(_win, true, false, System.Windows.WindowStartupLocation.CenterOwner, HostMaskLayerWrapper.CloseMaskOperation.OperationAutomatic)
                            .ProcessWithMask(() =>
                            {
                                _win.Show();
                            });
            }));

            CancellationTokenSource _source = new CancellationTokenSource();
            // As in MessageBoxEx, the token becomes the action's state argument, and the loop
            // below checks once a second for a non-OK result.
            var _task = Task.Factory.StartNew(action, _source.Token);
            while (!_task.IsCompleted)
            {
                if (_model != null && !_model.IsOKResult)
                {
                    _source.Cancel();
                    return 0;
                }
                Thread.Sleep(1000);
            }
            // Invoke runs synchronously, so the popup is closed before the result is read; this
            // step never runs when the cancel path has already returned 0.
            FlashContext.SingleInstance.CurrentDispatcher.Invoke(new Action(() =>
            {
                _win?.Close();
            }));

            // Returns 1 only when the action reports true; a false result or a cancelled popup
            // both give 0.
            if (!_task.Result)
            {
                return 0;
            }
            return res;
        }
        public int MessageBox(string title, string content, ButtonStyle ButtonType, string[] buttonContent, string image, bool collect = false)
        {
            string init_title = title;
            string init_content = content;


            string[] buttonContentEx = buttonContent;

            if (FlashContext.SingleInstance.LanguageService.IsNeedTranslate())
            {
                init_title = FlashContext.SingleInstance.LanguageService.Translate(title);
                init_content = FlashContext.SingleInstance.LanguageService.Translate(content);
                // A new array is filled, so the caller's buttonContent is left untranslated; this
                // path requires buttonContent to be non-null.
                buttonContentEx = new string[buttonContent.Length];
                for (int i=0;i< buttonContent.Length;i++)
                {
                    buttonContentEx[i] = FlashContext.SingleInstance.LanguageService.Translate(buttonContent[i]);
                }
            }
            
            int res = 1;
            // Invoke blocks the calling thread until the dialog below is closed, which is why res
            // can be set inside the lambda and read afterwards.
            FlashContext.SingleInstance.CurrentDispatcher.Invoke(new Action(() =>
            {
                string _leftAction = string.Empty;
                string _rightAction = string.Empty;
                // ButtonStyle.One needs at least one button text and Two needs at least two, or
                // the index throws; ZERO and any other style show no text buttons.
                switch (ButtonType)
                {
                    case ButtonStyle.One:
                        _leftAction = buttonContentEx[0];
                        break;
                    case ButtonStyle.Two:
                        _leftAction = buttonContentEx[0];
                        _rightAction = buttonContentEx[1];
                        break;
                    case ButtonStyle.ZERO:

                        break;
                    default:
                        break;
                }
                // The right text is passed before the left, so for Two the second entry and then
                // the first reach CreateWindow, in that order.
                EvritraPopupWindow _win = new DeviceOperationWindowModel().InitializeManualOKWindow(ButtonType).CreateWindow(FlashContext.SingleInstance.HostMainWindowHandle, init_title, init_content, _rightAction, _leftAction, String2ImageSource(image));
                HostProxy.SingleInstance.HostMaskLayerWrapper.New(_win, true, false, System.Windows.WindowStartupLocation.CenterOwner, HostMaskLayerWrapper.CloseMaskOperation.OperationAutomatic)
                            .ProcessWithMask(() =>
                            {
                                _win.ShowDialog();
                            });
                // Read after ShowDialog returns; a non-OK result turns the default 1 into 0.
                if (!_win.WindowModel.GetViewModel<OKCancelViewModel>().IsOKResult)
                {
                    res = 0;
                }
            }));
            return res;
        }
        /// <summary>
        /// Decodes Base64 into XAML text and parses it. Empty text, a parsed object that is not an
        /// ImageSource, or any exception (which is logged) gives null, so the popup shows no image.
        /// </summary>
        private ImageSource String2ImageSource(string encodeImage)
        {
            try
            {
                var xamlString = GlobalFun.DecodeBase64(encodeImage);
                if (string.IsNullOrEmpty(xamlString))
                {
                    return null;
                }
                ImageSource imgSource = null;
                var imgObj = XamlReader.Parse(xamlString);
                if (imgObj != null)
                {
                    imgSource = imgObj as ImageSource;
                }
                return imgSource;
            }
            catch (Exception ex)
            {
                FlashContext.SingleInstance.Logger.Error("convert xaml image string to image source occur an exception", ex);
                return null;
            }
        }

        public object Notify(string tag, params object[] data)
        {
            return null;
        }
    }
}
