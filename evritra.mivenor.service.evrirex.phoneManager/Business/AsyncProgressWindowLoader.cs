/*
 * Runs a job, such as a backup or restore, on a thread-pool thread while a progress window shows
 * its state. The job gets NotifyCallbackHandler to report progress into the shared
 * ProgressWindowViewModel, and WorkerChangedHandler to register the worker that Cancel stops. Its
 * outcome reaches the caller's callback as a ProgressStatus. CloseWindow cancels the job and
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using evritra.mivenor.service.evrirex.phoneManager.Business.BackupRestore;
using evritra.mivenor.service.evrirex.phoneManager.UserControls;
using evritra.mivenor.service.evrirex.phoneManager.UserControls.Windows;
using evritra.mivenor.service.evrirex.phoneManager.ViewModels;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.mivenor.service.common.utilities;
using System.Diagnostics;
using evritra.mivenor.service.evrirex.phoneManager.Resources.Internationalization;

namespace evritra.mivenor.service.evrirex.phoneManager.Business
{
    public class AsyncProgressWindowLoader
    {
        /// <summary>
        /// Holds the window opened by the latest Progress call, which all calls share, so
        /// CloseWindow closes only that one.
        /// </summary>
        private static Window _progressWindow;

        /// <summary>
        /// Set by the running job through the handler passed to it, so Cancel reaches whichever
        /// worker is active now; cleared when a job starts.
        /// </summary>
        private static IWorker Worker
        {
            get;
            set;
        }

        public static void Progress(Action<Action<string, object>, Action<IWorker>> action, Action<ProgressStatus> callback)
        {
            Progress (action, callback, null);
        }
        public static void Progress(Action<Action<string, object>, Action<IWorker>> action, Action<ProgressStatus> callback,
            Action<ProgressStatus> notifyCallback)
        {
			Progress (action, callback, notifyCallback, true);
        }
		/// <summary>
		/// The view model and Worker are reset and Normal is reported before the job starts, so
		/// nothing from an earlier run shows or can be cancelled.
		/// </summary>
		public static void Progress(Action<Action<string, object>, Action<IWorker>> action, Action<ProgressStatus> callback,
			Action<ProgressStatus> notifyCallback,bool showWin)
        {
            ProgressWindowViewModel.Instance.Reset();
            Worker = null;
            if (callback != null)
            {
                callback(ProgressStatus.Normal);
            }
            ProgressWindowViewModel.Instance.NotifyButtonCommand = notifyCallback;

            if (action != null)
            {
                // The action is passed as the async state so the completion lambda can call
                // EndInvoke, which rethrows any exception the job threw.
                action.BeginInvoke(NotifyCallbackHandler,WorkerChangedHandler, asyncResult =>
                {
                    Action<Action<string, object>, Action<IWorker>> a = asyncResult.AsyncState as Action<Action<string, object>, Action<IWorker>>;
                    try
                    {
                        // The final status callback runs on the thread-pool thread, not on the
                        // dispatcher.
                        a.EndInvoke(asyncResult);
                        if (null != callback)
                            callback(ProgressStatus.Success);
                    }
                    catch (CancelException)
                    {
                        // CancelException derives from BackupRestoreException, so its catch must
                        // stay above that one to report Cancel rather than Failed.
                        common.log.LogHelper.LogInstance.Debug("Backup/Restore already cancel;");
                        if (null != callback)
                            callback(ProgressStatus.Cancel);
                    }
                    catch (BackupRestoreException e)
                    {
                        if (null != callback)
                            callback(ProgressStatus.Failed);
                         common.log.LogHelper.LogInstance.Info(e + "");
                    }
                    catch (Exception e)
                    {
                        if (null != callback)
                            callback(ProgressStatus.Failed);
                         common.log.LogHelper.LogInstance.Info(e  +"");
                    }
                }, action);
            }
			// This runs after the job has started, so early progress reports reach the view model
			// before the window exists.
			if(showWin) HostProxy.SingleInstance.CurrentDispatcher.Invoke (new Action (() => {
				_progressWindow = new ProgressWindow ();
				DialogWindowHelper.ShowDialog (_progressWindow,
					HostProxy.SingleInstance.Host.HostMainWindowHandle, true);
			}));
        }



        /// <summary>
        /// Does nothing until the running job has registered a worker through WorkerChangedHandler.
        /// </summary>
        public static void Cancel()
        {
            if (Worker != null)
                Worker.Cancel();
        }

        public static void NotifyCallbackHandler(string type, object parameter)
        {
            
            switch (type)
            {
                case "PERCENT":
                    {
                        // PERCENT and FAILEDCOUNT unbox parameter, so it must be a boxed int, or
                        // the cast throws InvalidCastException.
                        int percent = (int)parameter;
                        ProgressWindowViewModel.Instance.SetProgressFinishedCount(percent);
                        break;
                    } 
                case "FAILEDCOUNT":
                    {
                        int percent = (int)parameter;
                        ProgressWindowViewModel.Instance.SetFailedCount(percent);
                        break;
                    }
                case "PROGRESSINFO":
                    {
                        // parameter must be a ProgressModel, because as gives null for anything
                        // else and the next line would then throw.
                        ProgressModel pm = parameter as ProgressModel;
                        ProgressWindowViewModel.Instance.SetProgressBar(pm.ProgressBarTitle, pm.ProgressBarTotalCount);
                        break;
                    }
                case "TIPSINFO":
                    {
                        string info = parameter.ToString();
                        ProgressWindowViewModel.Instance.AddExtraInfo(info, 12);
                        break;
                    } 
            }
        }

        public static void WorkerChangedHandler(IWorker worker)
        {
            
            Worker = worker;
        }

        public static void CloseWindow()
        {
            Cancel();
            // Cancel runs first so the job stops before its window closes, and the null check
            // covers runs that never showed a window.
            HostProxy.SingleInstance.CurrentDispatcher.Invoke(new Action(()=> {
				ProgressWindowViewModel.Instance.CloseCancelTipWindow();
                _progressWindow?.Close();
            }));
        }
    }
}
