using System;
using System.Collections.Generic;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// The execution result enum
    /// </summary>
    public enum ExecutionResult
    {
        /// <summary>
        /// Has not start
        /// </summary>
        None,
        /// <summary>
        /// Run success
        /// </summary>
        Success,
        /// <summary>
        /// Run fail
        /// </summary>
        Fail,
        /// <summary>
        /// Cancel
        /// </summary>
        Cancel
    }

    /// <summary>
    /// Command strings passed to IFlashWorkflow.Command and IStep.Command; the exact spelling
    /// "DeviceOffLine" is what gets compared.
    /// </summary>
    public struct FlashCommands
    {
        public const string DeviceOffLine = "DeviceOffLine";
    }

    public enum FlashWorkflowStatus
    {
        /// <summary>
        /// Has not start
        /// </summary>
        None,
        /// <summary>
        /// Not start yet
        /// </summary>
        NoStart,
        /// <summary>
        /// Runnning
        /// </summary>
        Running,
        /// <summary>
        /// Finish cancel
        /// </summary>
        FinishedCancel,
        /// <summary>
        /// Finish success
        /// </summary>
        FinishedSuccess,
        /// <summary>
        /// Finish error
        /// </summary>
        FinishedError,
        /// <summary>
        /// A plain finish with no outcome, separate from the three specific finished states.
        /// </summary>
        Finished
    }

    /// <summary>
    /// The workflow interface
    /// </summary>
    public interface IFlashWorkflow : IDisposable
    {
        event EventHandler<FocusedStepInfo> FocusedStepChanged;
        /// <summary>
        /// The workflow id
        /// </summary>
        Guid WorkflowID { get; }
        /// <summary>
        /// The cache of contenxt data
        /// </summary>
        SortedList<string, object> Cache { get; }
        /// <summary>
        /// The id of workflow definition
        /// </summary>
        IFlashWorkflowInfo WorkflowInfo { get; }
        /// <summary>
        /// Both None and NoStart mean the workflow has not begun. Checks for "not started" should
        /// cover both.
        /// </summary>
        FlashWorkflowStatus Status { get; }
        void Load(IFlashWorkflowInfo workflowInfo);
        /// <summary>
        /// Takes strings such as FlashCommands.DeviceOffLine.
        /// </summary>
        void Command(string cmd);
        /// <summary>
        /// The step to exeucte
        /// </summary>
        List<IStep> Steps { get; }
        /// <summary>
        /// Input message to the activity for adding into focused step
        /// </summary>
        /// <param name="msg"></param>
        void InPut(Message msg);
        void Run();
        void PauseNextStep();
        /// <summary>
        /// Check before calling Cancel; the interface does not say what Cancel does when this is
        /// false.
        /// </summary>
        bool CanCancel { get; }
        void Cancel();
    }

    /// <summary>
    /// The workflow definition
    /// </summary>
    public interface IFlashWorkflowInfo
    {
        string Name { get; }
        /// <summary>
        /// The arguments of the workflow
        /// </summary>
        Object Args { get; }
        List<IStep> Steps { get; }
        /// <summary>
        /// Name, args and the ordered step list are supplied together in one call.
        /// </summary>
        void Load(string name, object args, List<IStep> steps);
    }

    /// <summary>
    /// The workflow loader interface
    /// </summary>
    public interface IFlashWorkflowLoader
    {
        /// <summary>
        /// Load the workflow
        /// </summary>
        /// <returns></returns>
        IFlashWorkflow Load();
    }
}
