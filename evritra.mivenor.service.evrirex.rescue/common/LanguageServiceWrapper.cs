using evritra.mivenor.service.framework.services;

namespace evritra.mivenor.service.evrirex.rescue.common
{
    public class LanguageServiceWrapper : ILanguage
    {
        ILanguage lanuageSerivce;
        /// <summary>
        /// The other members forward to this service and throw if it is null.
        /// </summary>
        public LanguageServiceWrapper(ILanguage lanuage)
        {
            lanuageSerivce = lanuage;
        }
        public string GetCurrentLanguage()
        {
            return lanuageSerivce.GetCurrentLanguage();
        }

        public string GetLanguageRootDir()
        {
            return lanuageSerivce.GetLanguageRootDir();
        }

        public bool IsNeedTranslate()
        {
            return lanuageSerivce.IsNeedTranslate();
        }

        /// <summary>
        /// Translate does not pass through to the wrapped service; it only prefixes the input, so
        /// "Retry" becomes "tra_Retry".
        /// </summary>
        public string Translate(string sourceLanguage)
        {
            return "tra_" + sourceLanguage;
        }
    }
}
