using System;

namespace evritra.themes.generic.Command
{
    /// <summary>
    /// A command that runs an action without a parameter.
    /// </summary>
    public class RelayCommand : ReplayCommand
    {
        public RelayCommand(Action execute) : base(parameter => execute())
        {
        }
    }
}
