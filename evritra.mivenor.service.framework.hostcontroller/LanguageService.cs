using System.IO;
using System.Windows;
using System.Windows.Markup;
using evritra.mivenor.service.framework.services;

namespace evritra.mivenor.service.framework.hostcontroller
{
    /// <summary>
    /// The language folder: one folder a language, named by its culture, holding the XAML
    /// dictionaries of its texts.
    /// </summary>
    public class LanguageService : ILanguage
    {
        /// <summary>
        /// The language the texts are written in.
        /// </summary>
        public const string SourceLanguage = "en-US";

        private readonly string rootDir;
        private readonly string language;
        private ResourceDictionary texts;

        public LanguageService(string rootDir, string language)
        {
            this.rootDir = rootDir;
            this.language = language;
        }

        public string GetCurrentLanguage()
        {
            return language;
        }

        public string GetLanguageRootDir()
        {
            return Path.Combine(rootDir, language);
        }

        public bool IsNeedTranslate()
        {
            return language != SourceLanguage;
        }

        /// <summary>
        /// The text that the language's dictionaries give for this text as key; the text itself
        /// when they give none.
        /// </summary>
        public string Translate(string sourceLanguage)
        {
            if (texts == null)
            {
                texts = new ResourceDictionary();
                foreach (string file in Directory.Exists(GetLanguageRootDir()) ? Directory.GetFiles(GetLanguageRootDir()) : new string[0])
                {
                    texts.MergedDictionaries.Add((ResourceDictionary)XamlReader.Parse(File.ReadAllText(file)));
                }
            }
            return sourceLanguage != null && texts.Contains(sourceLanguage) ? texts[sourceLanguage] as string ?? sourceLanguage : sourceLanguage;
        }
    }
}
