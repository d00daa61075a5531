using evritra.mivenor.service.evrirex.flash.common;

namespace evritra.mivenor.service.evrirex.rescue.Business
{
    public static class CommonHelper
    {
        /// <summary>
        /// True while a rescue runs; the same flag as the flash context's IsExecuteRescueWork.
        /// </summary>
        public static bool IsExecuteWork
        {
            get { return FlashContext.SingleInstance.IsExecuteRescueWork; }
            set { FlashContext.SingleInstance.IsExecuteRescueWork = value; }
        }
    }
}
