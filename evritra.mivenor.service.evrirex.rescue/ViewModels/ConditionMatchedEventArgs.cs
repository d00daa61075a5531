using System;

namespace evritra.mivenor.service.evrirex.rescue.ViewModels
{
    /// <summary>
    /// A step's condition is met; Content is what it hands to the next step.
    /// </summary>
    public class ConditionMatchedEventArgs : EventArgs
    {
        public ConditionMatchedEventArgs(object content)
        {
            Content = content;
        }

        public object Content { get; private set; }
    }
}
