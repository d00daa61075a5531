/*
 * Holds the fixed English message texts for the rescue flow in one lazily created instance. Every
 * field is readonly and is assigned exactly once, in the private constructor, so the texts cannot
 * change after first access. Several entries share wording, such as the backup and confirm
 * contents, and some include newlines or a format placeholder for layout.
 */
namespace evritra.mivenor.service.evrirex.rescue
{
    public class StaticResourceContent
    {
        private static StaticResourceContent _singleInstance;
        public static StaticResourceContent SingleInstance
        {
            get
            {
                // The first access creates the instance, and every later access returns that same
                // object.
                if (_singleInstance == null)
                {
                    _singleInstance = new StaticResourceContent();
                }
                return _singleInstance;
            }

        }

        /// <summary>
        /// Private, so SingleInstance is the only way to obtain the texts.
        /// </summary>
        private StaticResourceContent()
        {
            RESCUE_LESS_SIZE = "Insert SD card with 2G of free space.";
            RESCUE_BACKUP_FILE_TITLE = "Have you backed up your data?";
            RESCUE_BACKUP_FILE_CONTENT = "Flashing will delete SMS, contacts, call records and other data.";
            RESCUE_CONFIRM_TITLE = "Sure you want to rescue?";
            RESCUE_CONFIRM_CONTENT
                = "Flashing will delete SMS, contacts, call records and other data.";
            // The embedded newline splits the title onto two lines.
            COUNTRYCODE_SETTING_SUCCESS_TITLE = "Country code set.\nFollow the tips to start device.";
            COUNTRYCODE_SETTING_FAILED_TITLE = "Country code not set.\nPlease check device information.";
            RESCUE_SUCCESS_TITLE = "Rescue completed.";
            // Contains a {0} composite-format placeholder, so it needs one argument before
            // display. Otherwise the braces show literally.
            RESCUE_FASTBOOT_DEVICE_CONFIRM
                = "Information you input does not match connected device.\nYour device is [{0}].\n\nWant to use it?";
            RESCUE_FASTBOOT_CONDITION_UNMATCHED = "This device is not supported.";
            // The leading and trailing newlines and four-space indents are part of the text and
            // shape its layout.
            RESCUE_FASTBOOT_PARAMS_INCOMPLETE = "\n    Failed to match the connected device.\n    Reconnect device, then try again.\n";
        }

        public readonly string RESCUE_LESS_SIZE;
        public readonly string RESCUE_BACKUP_FILE_TITLE;
        public readonly string RESCUE_BACKUP_FILE_CONTENT;
        public readonly string RESCUE_CONFIRM_TITLE;
        public readonly string RESCUE_CONFIRM_CONTENT;
        public readonly string COUNTRYCODE_SETTING_SUCCESS_TITLE;
        public readonly string COUNTRYCODE_SETTING_FAILED_TITLE;
        public readonly string RESCUE_SUCCESS_TITLE;
        public readonly string RESCUE_FASTBOOT_DEVICE_CONFIRM;
        public readonly string RESCUE_FASTBOOT_CONDITION_UNMATCHED;
        public readonly string RESCUE_FASTBOOT_PARAMS_INCOMPLETE;
    }
}
