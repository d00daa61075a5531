using System;

namespace evritra.mivenor.service.framework.smartdevice
{
    /// <summary>
    /// Shows the recipe's prompts through the message box that the screen running it sets in
    /// Message. Without one nobody answers, which counts as cancel (0); 1 is the first button.
    /// </summary>
    public class MessageBoxHelper
    {
        private static readonly MessageBoxHelper instance = new MessageBoxHelper();

        public static MessageBoxHelper Instance
        {
            get { return instance; }
        }

        public IMessageBox Message { get; set; }

        public int MessageBox(string title, string content, ButtonStyle buttonStyle, string buttonContent, string image = "")
        {
            return MessageBox(title, content, buttonStyle, new string[] { buttonContent }, image);
        }

        public int MessageBox(string title, string content, ButtonStyle buttonStyle, string[] buttonContent, string image = "")
        {
            return Message == null ? 0 : Message.MessageBox(title, content, buttonStyle, buttonContent, image);
        }

        public int MessageBox(string title, string content, string image, Func<object, bool> action)
        {
            return Message == null ? 0 : Message.MessageBox(title, content, image, action);
        }
    }
}
