/*
 * Collects per-step results of a recipe run, keeps a running overall result and announces each
 * step. Every AddResult overload fills a details list with name, result and description, then
 * hands it to the core AddResult. Under Lock, the core AddResult assigns a new ResultID and index,
 * folds the step into OverallResult, stores it, writes to both logs and sends a "step" message
 * with the recipe's current progress. Dispose adds one final entry named after the use case,
 * carrying the overall result.
 */
using System;
using System.Collections.Generic;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;

namespace evritra.mivenor.service.framework.smartdevice
{
    public class ResultLogger
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        /// <summary>
        /// Each entry pairs the step name with its details list, which also receives "name" and
        /// "index" keys when it is added.
        /// </summary>
        public List<Tuple<string, SortedList<string, Object>>> Results { get; private set; }
        public SortedList<string, string> Info { get; set; }
        public double Progress { get; set; }
        public string ResultID { get; set; }
        public Result OverallResult { get; set; }
        public bool UserQuit { get; set; }
        protected int ResultCount { get; set; }        
        /// <summary>
        /// Guards Info and the core AddResult's updates of Results, ResultID and ResultCount; the
        /// other AddResult overloads write to details before taking it.
        /// </summary>
        public Object Lock { get; }        
        public UseCase UseCase { get; set; }
        public string SuccessPromptText { get; set; }

        protected Recipe _Recipe;

        /// <summary>
        /// Read through the recipe given to the constructor, so a null recipe makes the core
        /// AddResult fail at this point.
        /// </summary>
        protected double _CurrentProgress
        {
            get
            {
                return _Recipe.CurrentProgress;
            }
        }

        public ResultLogger(Recipe recipe)
        {
            this.Lock = new object();
            this.Results = new List<Tuple<string, SortedList<string, object>>>();
            this.Info = new SortedList<string, string>();
            this.ResultID = "default";
            this.OverallResult = Result.Unknown;
            this.ResultCount = 0;
            this.Progress = 0;
            this.UserQuit = false;
            this._Recipe = recipe;
            this.SuccessPromptText = string.Empty;
        }

        public void AddInfo(string name, string value)
        {
            lock (this.Lock)
            {
                this.Info[name] = value;
            }
        }

        /// <summary>
        /// The details list is changed in place and must already hold a Result under "result" and a
        /// string or null under "description", or the lookups below throw; the other overloads
        /// guarantee both keys.
        /// </summary>
        public void AddResult(string name, SortedList<string, Object> details)
        {
            lock (this.Lock)
            {
                this.ResultID = GlobalFun.Uuid();
                // The counter makes the index 1-based: the first result gets 1, the third gets 3.
                this.ResultCount += 1;

                details["name"] = name;
                details["index"] = this.ResultCount;

                Tuple<string, SortedList<string, object>> result = new Tuple<string, SortedList<string, object>>(name, details);

                // The overall result is updated before the message is built, so the message
                // already reflects this step.
                this.UpdateOverallResult(result);
                Results.Add(result);

                // A null or empty description skips only the description lines; the step result
                // line below is always logged.
                string stepDescription = (string)details["description"];
                if (!string.IsNullOrEmpty(stepDescription))
                {
                    LogHelper.LogInstance.Info(string.Format("[{0}] {1}",this.UseCase.ToString(),stepDescription));
                    BusinessLog.Instance.Write(LogLevel.High, this.UseCase.ToString(), stepDescription);
                }                
                LogHelper.LogInstance.Info(string.Format("[{0}] Step '{1}' result '{2}'", this.UseCase, name, details["result"]));
                BusinessLog.Instance.Write(LogLevel.High, this.UseCase.ToString(), string.Format("Step '{0}' result '{1}'", name, details["result"]));

                RecipeMessage content = default(RecipeMessage);
                content.Progress = this._CurrentProgress;
                content.OverallResult = this.OverallResult;
                content.StepName = (string)details["name"];
                content.UseCase = this.UseCase;
                content.Index = this.ResultCount;
                content.UserQuit = this.UserQuit;
                content.Message = this.SuccessPromptText;

                // Notify runs while Lock is held, so handlers of the "step" message run inside the
                // lock.
                MessageHandlerHelper.Instance.Notify("step", content);
            }
        }

        #region Encapsulade of Add result for step
        public void AddResult(string name, Result result, string description, SortedList<string, Object> details)
        {
            details["name"] = name;
            details["result"] = result;
            details["description"] = description;
            this.AddResult(name, details);
        }

        public void AddResult(string name, Result result)
        {
            // Passing an empty description means only the step result line is logged for this
            // step.
            this.AddResult(name, result, string.Empty);
        }

        public void AddResult(string name, Result result, string description)
        {            
            SortedList<string, Object> details = new SortedList<string, Object>();
            this.AddResult(name, result, description, details);
        }

        public void AddResult(string name, Result result, string description, double upperLimit, double lowerLimit, double value)
        {
            SortedList<string, Object> details = new SortedList<string, Object>();
            // Limits and the measured value travel in the same details list as the standard keys.
            details["upperLimit"] = upperLimit;
            details["lowerLimit"] = lowerLimit;
            details["value"] = value;
            this.AddResult(name, result, description, details);
        }
        #endregion

        /// <summary>
        /// Quit is final once reached. Passed or Retried only turn Unknown into Passed; Canceled or
        /// Quit turn Unknown, Passed or Failed into Quit; Aborted or Failed always force Failed;
        /// other values change nothing. Example: Passed, then Failed, then Passed leaves Failed,
        /// and a later Quit makes it Quit.
        /// </summary>
        private void UpdateOverallResult(Tuple<string, SortedList<string, Object>> newResult)
        {
            if (this.OverallResult == Result.Quit)
            {
                return;
            }
            switch ((Result)newResult.Item2["result"])
            {
                case Result.Retried:
                case Result.Passed:
                    if (this.OverallResult == Result.Unknown)
                    {
                        this.OverallResult = Result.Passed;
                    }                    
                    break;
                case Result.Canceled:
                case Result.Quit:
                    if (this.OverallResult == Result.Unknown || this.OverallResult == Result.Passed || this.OverallResult == Result.Failed)
                    {
                        this.OverallResult = Result.Quit;
                    }
                    // UserQuit is set even if OverallResult was some other value, and the step
                    // message built afterwards reports it.
                    this.UserQuit = true;
                    break;
                case Result.Aborted:
                case Result.Failed:
                    this.OverallResult = Result.Failed;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The summary entry is added only once and only when disposing is true; disposedValue
        /// makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.AddResult(this.UseCase.ToString(), this.OverallResult);
                }
                disposedValue = true;
            }
        }

        private bool disposedValue = false;

        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
