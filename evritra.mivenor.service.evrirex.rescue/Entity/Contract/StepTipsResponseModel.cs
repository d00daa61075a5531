namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// The tips of a parameter step: a title and a XAML element.
    /// </summary>
    public class StepTipsResponseModel
    {
        public string Key { get; set; }

        public string TipsTitle { get; set; }

        public string TipsContent { get; set; }
    }
}
