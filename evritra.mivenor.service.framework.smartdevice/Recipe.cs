using System;
using System.Collections.Generic;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.services.Device;

namespace evritra.mivenor.service.framework.smartdevice
{
    /// <summary>
    /// Runs a recipe's steps in order on one thread.
    /// </summary>
    public class Recipe
    {
        private readonly List<BaseStep> steps = new List<BaseStep>();

        public RecipeInfo Info { get; private set; }

        public ResultLogger Log { get; private set; }

        /// <summary>
        /// The share of the recipe done once the running step ends, 0 to 100.
        /// </summary>
        public double CurrentProgress { get; private set; }

        public Dictionary<string, string> Cache { get; private set; }

        /// <summary>
        /// Builds every step first, so that a recipe naming a step this build lacks fails before
        /// anything runs.
        /// </summary>
        public void Load(RecipeInfo info)
        {
            Info = info;
            Log = new ResultLogger(this);
            Cache = new Dictionary<string, string>(info.Resources.Resources);
            steps.Clear();
            foreach (StepInfo stepInfo in info.Steps)
            {
                BaseStep step = StepHelper.LoadNew<BaseStep>(stepInfo.Step);
                if (step == null)
                {
                    throw new NotSupportedException(string.Format("Unknown step '{0}'", stepInfo.Step));
                }
                step.Load(this, stepInfo);
                steps.Add(step);
            }
        }

        /// <summary>
        /// Stops after the first step that fails or quits. Disposing the log at the end adds the
        /// use case's overall result, which tells the handlers the run is over.
        /// </summary>
        public void Run()
        {
            Device device = Info.Args.Device;
            device.IsLockedForBusiness = true;
            try
            {
                for (int i = 0; i < steps.Count; i++)
                {
                    BaseStep step = steps[i];
                    CurrentProgress = (i + 1) * 100.0 / steps.Count;
                    MessageHandlerHelper.Instance.Notify(MessageTag.START, new RecipeMessage { Tag = MessageTag.START, Progress = CurrentProgress, StepName = step.Name, UseCase = Log.UseCase, Message = step.Name, Index = i + 1 });
                    try
                    {
                        step.Run();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogInstance.Error(string.Format("[{0}] Step '{1}' failed", Log.UseCase, step.Name), ex);
                        Log.AddResult(step.Name, Result.Failed, ex.Message);
                    }
                    if (Log.OverallResult == Result.Failed || Log.OverallResult == Result.Quit)
                    {
                        break;
                    }
                }
            }
            finally
            {
                device.IsLockedForBusiness = false;
                Log.Dispose();
            }
        }
    }
}
