/*
 * Passes language queries through to a wrapped ILanguage service, except Translate, which does not
 * call the wrapped service.
 */
using evritra.mivenor.service.framework.services;

namespace evritra.mivenor.service.evrirex.rescue.common
{
    public class LanguageServiceWrapper : ILanguage
    {
        ILanguage languageService;
        public LanguageServiceWrapper(ILanguage language)
        {
            languageService = language;
        }
        public string GetCurrentLanguage()
        {
            return languageService.GetCurrentLanguage();
        }

        public string GetLanguageRootDir()
        {
            return languageService.GetLanguageRootDir();
        }

        public bool IsNeedTranslate()
        {
            return languageService.IsNeedTranslate();
        }

        /// <summary>
        /// Returns the input with a "tra_" prefix, so Translate("Home") gives "tra_Home".
        /// </summary>
        public string Translate(string sourceLanguage)
        {
            return "tra_" + sourceLanguage;
        }
    }
}
