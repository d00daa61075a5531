/*
 * Holds a workflow's name, arguments and step list, all of which stay null until Load sets them.
 * FlashWorkflow.Load takes the steps from here, and InPut reads Name and Args.
 */
using System.Collections.Generic;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class WorkflowInfo : IFlashWorkflowInfo
    {
        public string Name { get; private set; }

        public object Args { get; private set; }

        public List<IStep> Steps { get; private set; }

        public void Load(string name, object args, List<IStep> steps)
        {
            this.Name = name;
            this.Args = args;
            this.Steps = steps;
        }
    }
}
