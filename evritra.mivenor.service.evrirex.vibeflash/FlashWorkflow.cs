/*
 * Runs an ordered list of flash steps one at a time, tracks the workflow status, and passes
 * messages to registered handlers. Load must be called first, because it sets the ID, step list,
 * cache and handler set that the other members use. Run skips steps already recorded as processed,
 * so calling Run again after a pause carries on at the next pending step. Cancel and PauseNextStep
 * set volatile flags that Run checks after each step, so they can be called from another thread
 * while Run is working.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// Event data for FocusedStepChanged, holding the name of the step that Run is about to
    /// execute.
    /// </summary>
    public class FocusedStepInfo : EventArgs
    {
        public string StepName { get; private set; }

        public FocusedStepInfo(string stepName)
        {
            this.StepName = stepName;
        }
    }
    public class FlashWorkflow : IFlashWorkflow, IDisposable, IMessageSource
    {
        public Guid WorkflowID { get; private set; }

        public IFlashWorkflowInfo WorkflowInfo { get; private set; }

        public SortedList<string, object> Cache { get; private set; }

        public List<IStep> Steps { get; private set; }

        private FlashWorkflowStatus m_status = FlashWorkflowStatus.NoStart;

        private MessageHandleObservers m_messageHandleObservers;

        /// <summary>
        /// Steps that finished without a cancel; Run uses this list to work out which steps are
        /// still pending.
        /// </summary>
        private List<IStep> m_haveProcessedSteps;

        /// <summary>
        /// The step now running, or the last one run; it stays null until Run reaches its first
        /// step.
        /// </summary>
        private IStep CurrentStep { get; set; }

        public void Load(IFlashWorkflowInfo workflowInfo)
        {
            this.WorkflowInfo = workflowInfo;
            this.WorkflowID = System.Guid.NewGuid();
            this.m_haveProcessedSteps = new List<IStep>();
            // The list is shared with workflowInfo, not copied, so a change made through either
            // one is seen by both.
            this.Steps = workflowInfo.Steps;
            this.Cache = new SortedList<string, object>();
            this.m_messageHandleObservers = new MessageHandleObservers();
        }

        public FlashWorkflowStatus Status
        {
            get { return this.m_status; }
        }

        private volatile bool isPause = false;

        public void Run()
        {
            // Only Finished makes Run return at once; the other finished states let Run try the
            // pending steps again.
            if (m_status == FlashWorkflowStatus.Finished)
                return;

            if (isCancel)
            {
                this.m_status = FlashWorkflowStatus.FinishedCancel;
                return;
            }

            this.m_status = FlashWorkflowStatus.Running;

            List<IStep> remainSteps = new List<IStep>();
            foreach (var step in this.Steps)
            {
                if (!this.m_haveProcessedSteps.Contains(step))
                {
                    remainSteps.Add(step);
                }
            }
            // A pause asked for before this call is cleared here, so it can only stop the run
            // after a step that this call starts.
            this.isPause = false;
            foreach (var step in remainSteps)
            {
                this.CurrentStep = step;
                FireFocusedStepChangedEvent(this, new FocusedStepInfo(step.Name));
                ExecutionResult result = step.Run();
                
                // The cancel check comes before the step is recorded, so a cancelled step stays
                // pending.
                if (isCancel)
                {
                    this.m_status = FlashWorkflowStatus.FinishedCancel;
                    return;
                }

                this.m_haveProcessedSteps.Add(step);
                // Success and any value not listed let the loop go on; None, Fail and Cancel stop
                // it and leave the later steps pending.
                switch (result)
                {
                    case ExecutionResult.None:

                        m_status = FlashWorkflowStatus.None;
                        return;
                    case ExecutionResult.Success:
                        m_status = FlashWorkflowStatus.Running;
                        break;
                    case ExecutionResult.Fail:
                        m_status = FlashWorkflowStatus.FinishedError;
                        return;
                    case ExecutionResult.Cancel:
                        m_status = FlashWorkflowStatus.FinishedCancel;
                        return;
                    default:
                        break;
                }
                // The pause takes effect only after the current step has returned; an empty
                // message goes to the handlers before Run returns.
                if (this.isPause)
                {
                    InPut(new Message());
                    this.m_status = FlashWorkflowStatus.FinishedCancel;
                    return;
                }
            }
            // The status depends on how many steps this call ran. With exactly one, status becomes
            // Finished, and later Run calls do nothing. With zero or several, it becomes
            // FinishedSuccess.
            if (remainSteps.Count == 1)
            {
                this.m_status = FlashWorkflowStatus.Finished;
            }
            else
            {
                this.m_status = FlashWorkflowStatus.FinishedSuccess;
            }


        }

        /// <summary>
        /// Stamps the workflow's ID, name and Args on the head, writes the head back, then hands
        /// the message to every handler.
        /// </summary>
        public void InPut(Message msg)
        {
            var head = msg.Head;
            head.WorkflowID = this.WorkflowID;
            head.WorkflowName = this.WorkflowInfo.Name;
            head.WorkflowArgs = this.WorkflowInfo.Args;
            msg.Head = head;
            m_messageHandleObservers.Handle(msg);
        }

        public void PauseNextStep()
        {
            this.isPause = true;
        }

        public void AddHandler(IMessageHandler handler)
        {
            m_messageHandleObservers.Add(handler);
        }

        public void RemoveHandler(IMessageHandler handler)
        {
            m_messageHandleObservers.Remove(handler);
        }

        public event EventHandler<FocusedStepInfo> FocusedStepChanged;

        private void FireFocusedStepChangedEvent(object sender, FocusedStepInfo e)
        {
            if (FocusedStepChanged != null)
            {
                FocusedStepChanged(sender, e);
            }
        }

        private volatile bool m_isDisposed;
        public bool IsDisposed
        {
            get { return this.m_isDisposed; }
        }

        /// <summary>
        /// The null checks let Dispose run even when Load was never called.
        /// </summary>
        public void Dispose()
        {
            this.m_isDisposed = true;
            this.m_messageHandleObservers?.Clear();
            if (Steps != null)
            {
                foreach (IStep step in Steps)
                {
                    step.Dispose();
                }
            }
        }

        /// <summary>
        /// Sends the command to every step; Load must have run first, because a null Steps makes
        /// foreach throw.
        /// </summary>
        public void Command(string cmd)
        {
            foreach (IStep step in Steps)
            {
                step.Command(cmd);
            }
        }

        /// <summary>
        /// Before any step starts, cancelling is always allowed.
        /// </summary>
        public bool CanCancel
        {
            get { return this.CurrentStep == null || this.CurrentStep.CanCancel; }
        }

        private volatile bool isCancel;

        /// <summary>
        /// Status changes at once, and Run also sees the flag when the running step returns.
        /// </summary>
        public void Cancel()
        {
            this.isCancel = true;
            if (this.CurrentStep != null)
            {
                this.CurrentStep.Cancel();
            }
            this.m_status = FlashWorkflowStatus.FinishedCancel;
        }
    }
}
