using System.Collections.Generic;

namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// The help of a group.
    /// </summary>
    public class HelpPromptResponseListModel
    {
        public string GroupName { get; set; }

        public List<string> Prompts { get; set; }
    }
}
