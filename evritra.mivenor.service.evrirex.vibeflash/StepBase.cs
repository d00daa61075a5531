/*
 * Supplies the state and plumbing shared by workflow steps. Load binds a name, arguments and the
 * owning workflow. OutPut wraps a key and value in a Message stamped with that name and those
 * arguments and hands it to the workflow. Cancel sets a volatile flag that Run implementations
 * poll. Load must run before OutPut, because OutPut dereferences WorkFlow.
 */
using System;
using evritra.mivenor.service.evrirex.vibeflash;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// All of StepChildClass should inherit from this class and implement only necessary virtual methods.
    /// </summary>
    public abstract class StepBase : IStep, IDisposable
    {
        #region IStep Members

        // Execution of step, should not return null, return should use ExecutionResult.
        public abstract ExecutionResult Run();

        public IFlashWorkflow WorkFlow { get; private set; }

        public string Name { get; private set; }

        public object Args { get; private set; }

        protected virtual void OutPut(string key, object value)
        {
            Message msg = new Message() { Head = new MessageHead() { StepName = this.Name, StepArgs = this.Args, }, Key = key, Value = value };
            WorkFlow.InPut(msg);
        }

        /// <summary>
        /// Volatile, so a Cancel made on another thread is seen by a Run loop polling IsCancel.
        /// </summary>
        private volatile bool isCancel = false;
        public bool IsCancel
        {
            get
            {
                return this.isCancel;
            }
        }
        virtual public void Cancel()
        {
            this.isCancel = true;
        }

        public virtual void Load(string name, object args, IFlashWorkflow workflow)
        {
            this.Name = name;
            this.Args = args;
            this.WorkFlow = workflow;
        }

        /// <summary>
        /// Keeps the current Name, so an earlier three-argument Load must have set it; otherwise
        /// Name stays null in every message OutPut sends.
        /// </summary>
        public virtual void Load(object args, IFlashWorkflow workflow)
        {
            this.Load(this.Name, args, workflow);
        }

        public virtual void Load(IFlashWorkflow workflow)
        {
            this.Load(this.Name, this.Args, workflow);
        }

        public virtual bool IsDisposed { get; protected set; }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }

        #endregion
        /// <summary>
        /// Defaults to true, so a step can be cancelled unless it sets CanCancel to false, as
        /// StartRecoveryMode does.
        /// </summary>
        private bool _cancel = true;

        #region IStep Members

        public virtual void Command(string cmd)
        {

        }

        public virtual bool CanCancel
        {
            get
            {
                return _cancel;
            }
            protected set
            {
                _cancel = value;
            }
        }

        public Double Percent { get; set; }

        #endregion
    }
}
