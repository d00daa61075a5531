namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// Asks for the help of a group.
    /// </summary>
    public class HelpPromptRequestModel
    {
        public string GroupName { get; set; }
    }
}
