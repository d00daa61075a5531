/*
 * Builds a recipe description from a dynamic content object: Load copies its name and use case and
 * turns each entry of its Steps into a StepInfo through StepInfo.Load, rebuilding the step list on
 * every call.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace evritra.mivenor.service.framework.smartdevice
{
    public class RecipeInfo
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        public string Name { get; private set; }
        public string UseCase { get; private set; }
        public List<StepInfo> Steps { get; private set; }
        public RecipeResources Resources { get; private set; }
        public dynamic Args { get; private set; }
        

        public void Load(dynamic content, RecipeResources resource)
        {
            this.Name = content.Name;
            // A null resource set is replaced with a new RecipeResources, so Resources is never
            // null after Load.
            if (resource == null)
            {
                resource = new RecipeResources();
            }
            this.Resources = resource;
            this.UseCase = content.UseCase;
            this.Steps = new List<StepInfo>();

            foreach (var stepNode in content.Steps)
            {
                StepInfo step = new StepInfo();
                step.Load(stepNode);
                this.Steps.Add(step);
            }

            // Args is reset to an empty ExpandoObject on every Load, so members added earlier are
            // dropped.
            this.Args = new ExpandoObject();
        }
    }
}
