namespace evritra.mivenor.service.framework.services
{
    /// <summary>
    /// The language the program shows its texts in.
    /// </summary>
    public interface ILanguage
    {
        string GetCurrentLanguage();

        /// <summary>
        /// The folder of the current language's files.
        /// </summary>
        string GetLanguageRootDir();

        bool IsNeedTranslate();

        string Translate(string sourceLanguage);
    }
}
