using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using evritra.mivenor.service.evrirex.vibeflash.Business;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// Runs an update: it checks whether the files are downloaded, downloads them when they are
    /// not, then runs the flash job (install the app, start it, push the ROM, start the update).
    /// Every message of the jobs goes on to the handlers; ApplicationClass.Flashing is true from
    /// Run until the update fails or the runner is disposed: after a success the phone restarts
    /// into recovery and leaves adb while the result is still shown.
    /// </summary>
    public class FlashWorkflowRunner : IMessageHandler, IDisposable
    {
        private readonly MessageHandleObservers handlers = new MessageHandleObservers();
        private readonly List<IFlashWorkflow> workflows = new List<IFlashWorkflow>();
        private Device.DeviceInfo device;
        private IFlashWorkflow current;
        private bool? resourcesReady;
        private int flashStarted;
        private volatile bool cancelled;

        /// <summary>
        /// False when the update service has no config for the phone.
        /// </summary>
        public bool Load(Device.DeviceInfo device)
        {
            this.device = device;
            IFlashWorkflow check = new ResourceReadyCheckWorkflowLoader(device).Load();
            if (check == null)
            {
                return false;
            }
            Add(check);
            return true;
        }

        public void AddHandler(IMessageHandler handler)
        {
            handlers.Add(handler);
        }

        public void Run()
        {
            ApplicationClass.Flashing = true;
            current.Run();
            if (resourcesReady == true)
            {
                StartFlash();
            }
            else if (resourcesReady == false && !cancelled)
            {
                IFlashWorkflow download = new DownloadWorkflowLoader(device).Load();
                if (download == null)
                {
                    Fail(FailedType.ROMDownloadFailed);
                    return;
                }
                Add(download);
                download.Run();
            }
        }

        public bool CanCancel
        {
            get { return current == null || current.CanCancel; }
        }

        public void Cancel()
        {
            cancelled = true;
            if (current != null)
            {
                current.Cancel();
            }
            ApplicationClass.Flashing = false;
        }

        public void Dispose()
        {
            cancelled = true;
            foreach (IFlashWorkflow workflow in workflows.ToArray())
            {
                workflow.Dispose();
            }
            handlers.Clear();
            ApplicationClass.Flashing = false;
        }

        public void Handle(Message msg)
        {
            handlers.Handle(msg);
            switch (msg.Key)
            {
                case "ReaourceReadlyCheck":
                    resourcesReady = (bool)msg.Value;
                    break;
                case "FinishDownload":
                    if ("AllSuccess".Equals(msg.Value))
                    {
                        Task.Run(() => StartFlash());
                    }
                    break;
                case "FlashFailed":
                    ApplicationClass.Flashing = false;
                    break;
            }
        }

        private void StartFlash()
        {
            if (cancelled || Interlocked.Exchange(ref flashStarted, 1) == 1)
            {
                return;
            }
            IFlashWorkflow flash = new StandardFlashWorkflowLoader(device).Load();
            if (flash == null)
            {
                Fail(FailedType.FlashFailed);
                return;
            }
            Add(flash);
            flash.Run();
        }

        private void Add(IFlashWorkflow workflow)
        {
            ((FlashWorkflow)workflow).AddHandler(this);
            workflows.Add(workflow);
            current = workflow;
        }

        private void Fail(FailedType failedType)
        {
            Handle(new Message { Key = "FlashFailed", Value = new FlashFailMessage { FailedType = failedType } });
        }
    }
}
