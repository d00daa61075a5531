/*
 * Plain value types for a keyed message and its workflow and step context, each with a readable
 * ToString.
 */
using System;

namespace evritra.mivenor.service.evrirex
{
    public struct Message
    {
        public MessageHead Head { get; set; }

        public string Key { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            // Head is formatted through MessageHead.ToString, so the output contains every header
            // field.
            return string.Format("Key:{0};Value:{1};Head:{2}", this.Key, this.Value, this.Head);
        }
    }

    public struct MessageHead
    {
        /// <summary>
        /// Value printed first by ToString.
        /// </summary>
        public int S { get; set; }

        public Guid WorkflowID { get; set; }

        public string WorkflowName { get; set; }

        public object WorkflowArgs { get; set; }

        public string StepName { get; set; }

        public object StepArgs { get; set; }

        public override string ToString()
        {
            return string.Format("S:{0};WorkflowID:{1};WorkflowName:{2};WorkflowArgs:{3};StepName:{4};StepArgs:{5}", this.S, this.WorkflowID, this.WorkflowName, this.WorkflowArgs, this.StepName, this.StepArgs);
        }
    }
}
