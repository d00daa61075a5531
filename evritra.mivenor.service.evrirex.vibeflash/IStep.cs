using System;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// The step interface
    /// </summary>
    public interface IStep : IDisposable
    {
        double Percent { get; set; }
        IFlashWorkflow WorkFlow { get; }
        /// <summary>
        /// Overloads without name or args leave those values to the implementation. Name matters
        /// because the workflow orders steps by it.
        /// </summary>
        void Load(string name, object args, IFlashWorkflow workflow);
        void Load(object args, IFlashWorkflow workflow);
        void Load(IFlashWorkflow workflow);
        /// <summary>
        /// The step's name.
        /// For the workflow, this is critical since one the name can decide the order of steps being executed
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The args provided for the execution of step
        /// </summary>
        Object Args { get; }
        void Command(string cmd);
        /// <summary>
        /// ExecutionResult.None is the default and means the step has not run.
        /// </summary>
        ExecutionResult Run();
        bool CanCancel { get; }
        void Cancel();
    }
}
