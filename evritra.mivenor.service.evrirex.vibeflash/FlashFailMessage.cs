using evritra.mivenor.service.evrirex.vibeflash.Business;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// The value of a FlashFailed message: what went wrong.
    /// </summary>
    public class FlashFailMessage
    {
        public FailedType FailedType { get; set; }
    }

    /// <summary>
    /// The value of a DisplayCurrentView message: the view to show and what it gets.
    /// </summary>
    public class DisplayViewParams
    {
        public string ViewID { get; set; }

        public object Params { get; set; }
    }
}
