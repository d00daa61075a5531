/*
 * Declares a dialog and notification contract along with the values exchanged through it: tag
 * strings, a progress record, outcome codes and use-case identifiers.
 */
using System;
using System.Windows;
using System.Threading;

namespace evritra.mivenor.service.framework.smartdevice
{
    public interface IMessageBox
    {
        object Notify(string tag, params object[] data);
        int MessageBoxEx(string title, string content, string image, out Action action, Func<object, int> func, bool collect = false);
        int MessageBox(string title, string content, ButtonStyle ButtonType, string[] buttonContent, string image, bool collect = false);
        int MessageBox(string title, string content, string image, Func<object, bool> action, bool collect = false);
        void MessageBox(string title, string content);
        void MessageBox(string title, string content, AutoResetEvent waitevent);
        string InputBox(string title, string text, bool collect = false);

    }
    public enum ButtonStyle
    {
        ZERO,
        One,
        Two
    }

    /// <summary>
    /// Holds only constants, so it is used by type name and never needs an instance; the values are
    /// compiled into callers.
    /// </summary>
    public struct MessageTag
    {
        public const String START     = "start";
        public const String STEP      = "step";
        public const String PROGRESS  = "progress";
        public const String DATA      = "data";
        public const String END       = "end";
        public const String FINISH    = "finish";
    }

    /// <summary>
    /// As a struct its default value has a null Tag, zero Progress and Index, UseCase None and
    /// OverallResult Unknown.
    /// </summary>
    public struct RecipeMessage
    {
        public string  Tag;
        public double  Progress;
        public string  StepName;
        public UseCase UseCase;
        public Result  OverallResult;
        public bool    UserQuit;
        public object  Message;
        public int     Index;
    }

    /// <summary>
    /// Unknown comes first, so it has value zero and is what default(Result) or an unset field
    /// yields.
    /// </summary>
    public enum Result
    {
        Unknown,
        Failed,
        Canceled,
        AuditFailed,
        Aborted,
        Quit,
        Retried,
        Skipped,
        Passed
    }

    public enum UseCase
    {
        None,
        EVRIREX_Recovery,
        EVRIREX_Read_Fastboot,
        EVRIREX_Upgrade
    }
}
