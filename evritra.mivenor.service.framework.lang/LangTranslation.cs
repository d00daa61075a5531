using System.Windows;

namespace evritra.mivenor.service.framework.lang
{
    /// <summary>
    /// Translates a text by the language dictionaries that the plug-ins merge into the
    /// application's resources, where the text is the key.
    /// </summary>
    public static class LangTranslation
    {
        /// <summary>
        /// The text itself when no dictionary holds it.
        /// </summary>
        public static string Translate(string text)
        {
            if (string.IsNullOrEmpty(text) || Application.Current == null)
            {
                return text;
            }
            return Application.Current.TryFindResource(text) as string ?? text;
        }
    }
}
