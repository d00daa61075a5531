/*
 * Translates string content whenever it is set and leaves any other content untouched.
 */
using System.Windows.Controls;

namespace evritra.mivenor.service.framework.lang
{
    /// <summary>
    /// A button that shows its text in the program's language.
    /// </summary>
    public class LangButton : Button
    {
        private bool translating;

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            string text = newContent as string;
            if (!translating && text != null)
            {
                // The flag stops the nested Content set from translating the already translated
                // text again.
                translating = true;
                Content = LangTranslation.Translate(text);
                translating = false;
            }
        }
    }
}
