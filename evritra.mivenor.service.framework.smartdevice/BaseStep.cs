using System;
using System.Collections.Generic;
using System.IO;

namespace evritra.mivenor.service.framework.smartdevice
{
    /// <summary>
    /// One step of a recipe, built by name from the recipe's "Step" and run in order.
    /// </summary>
    public abstract class BaseStep
    {
        /// <summary>
        /// How long a step waits for the phone when its recipe gives no Timeout.
        /// </summary>
        public const int DefaultTimeoutMilliseconds = 180000;

        public Recipe Recipe { get; private set; }

        public StepInfo Info { get; private set; }

        public string Name
        {
            get { return Info.Name; }
        }

        public ResultLogger Log
        {
            get { return Recipe.Log; }
        }

        /// <summary>
        /// Values that earlier steps left and the recipe's resources, shared by the recipe's steps.
        /// </summary>
        protected Dictionary<string, string> Cache
        {
            get { return Recipe.Cache; }
        }

        public int TimeoutMilliseconds { get; set; }

        public void Load(Recipe recipe, StepInfo info)
        {
            Recipe = recipe;
            Info = info;
            TimeoutMilliseconds = info.Args != null && info.Args.Timeout != null ? (int)info.Args.Timeout : DefaultTimeoutMilliseconds;
        }

        public abstract void Run();

        /// <summary>
        /// Keeps a step's output under the step's name, for later steps to read as "$name".
        /// </summary>
        protected void SetPreCondition(string value)
        {
            Cache[Name] = value;
        }

        /// <summary>
        /// The flash tool the recipe was given (fastboot in it when it is a folder), else fastboot
        /// found beside the program or on the path.
        /// </summary>
        protected string LoadToolPath()
        {
            string tool = Recipe.Info.Resources.GetResource(RecipeResources.Tool);
            if (string.IsNullOrEmpty(tool))
            {
                return "fastboot";
            }
            return Directory.Exists(tool) ? Path.Combine(tool, OperatingSystem.IsWindows() ? "fastboot.exe" : "fastboot") : tool;
        }
    }
}
