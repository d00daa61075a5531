using System;
using System.Collections.Generic;
using System.Threading;
using evritra.mivenor.service.framework.smartdevice;

namespace tests
{
    /// <summary>
    /// The screen's message box for a recipe: it records what it is shown, answers every box
    /// with its first button and every notice with Answer, and runs a waiting box's job with Token.
    /// </summary>
    public class Prompts : IMessageBox
    {
        public readonly List<string> Titles = new List<string>();
        public readonly List<string> Contents = new List<string>();

        public int MessageBox(string title, string content, ButtonStyle ButtonType, string[] buttonContent, string image, bool collect = false)
        {
            Titles.Add(title);
            Contents.Add(content);
            return 1;
        }

        public object Answer;
        public CancellationToken Token;

        public object Notify(string tag, params object[] data) { return Answer; }
        public int MessageBoxEx(string title, string content, string image, out Action action, Func<object, int> func, bool collect = false) { throw new NotSupportedException(); }
        public int MessageBox(string title, string content, string image, Func<object, bool> action, bool collect = false) { return action(Token) ? 1 : 0; }
        public void MessageBox(string title, string content) { throw new NotSupportedException(); }
        public void MessageBox(string title, string content, AutoResetEvent waitevent) { throw new NotSupportedException(); }
        public string InputBox(string title, string text, bool collect = false) { throw new NotSupportedException(); }
    }
}
