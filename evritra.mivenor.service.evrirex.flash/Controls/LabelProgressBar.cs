/*
 * A ProgressBar with two extra string dependency properties, a caption and a percentage text, both
 * defaulting to string.Empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace evritra.mivenor.service.evrirex.flash.Controls
{
    /// <summary>
    /// 带文字表签，和百分数的ProgressBar
    /// </summary>
    public class LabelProgressBar : ProgressBar
    {  
        /// <summary>
        /// 模块文字标签
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            System.Windows.DependencyProperty.Register("Title", typeof(string), typeof(LabelProgressBar), new PropertyMetadata(string.Empty));
        /// <summary>
        /// 模块文字标签
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        
        /// <summary>
        /// 文件下载的进度百分数
        /// </summary>
        public static readonly DependencyProperty PercentProperty =
            System.Windows.DependencyProperty.Register("Percent", typeof(string), typeof(LabelProgressBar), new PropertyMetadata(string.Empty,(dobj,dpc)=> { }));
        /// <summary>
        /// 文件下载的进度百分数
        /// </summary>
        public string Percent
        {
            // Percent is a string, not a number, and this class never derives it from Value. The
            // caller keeps the two in step, for example setting Value to 40 and Percent to "40%".
            get { return (string)GetValue(PercentProperty); }
            // The registered change callback is an empty lambda, so assigning a new value runs no
            // extra code.
            set { SetValue(PercentProperty, value); }
        }
    }
}
