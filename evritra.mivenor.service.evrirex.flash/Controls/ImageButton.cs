/*
 * A Button subclass that adds four styling values as WPF dependency properties: a hover background
 * brush, a background image, a text caption and a disabled-state background brush. The class holds
 * no logic of its own. Each CLR property only forwards to GetValue and SetValue on its registered
 * key, so values can come from styles, bindings or direct assignment.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace evritra.mivenor.service.evrirex.flash.Controls
{
    /// <summary>
    /// 鼠标移到 surface
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// 鼠标移到画面的背景颜色
        /// </summary>
        public static readonly DependencyProperty OnMouseOverBackgroundBrushProperty =
          DependencyProperty.Register(
          "OnMouseOverBackgroundBrush",
          typeof(Brush),
          typeof(ImageButton),
          new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// 鼠标移到画面的背景颜色
        /// </summary>
        public Brush OnMouseOverBackgroundBrush
        {
            get
            {
                // The cast holds because the property is registered with type Brush. No default is
                // given, so an unset value reads as null.
                return (Brush)GetValue(OnMouseOverBackgroundBrushProperty);
            }
            set
            {
                // This is a local value in the dependency property system, so it outranks any
                // style setter for this property.
                SetValue(OnMouseOverBackgroundBrushProperty, value);
            }
        }

        //Button BackgroundImage 图片
        public static readonly DependencyProperty BackgroundImageSourceProperty =
          DependencyProperty.Register(
          "BackgroundImageSource",
          typeof(ImageSource),
          typeof(ImageButton),
          new PropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// Button 的背景图片门
        /// </summary>
        public ImageSource BackgroundImageSource
        {
            // Reads null until an image source is assigned.
            get { return (ImageSource)GetValue(BackgroundImageSourceProperty); }
            set { SetValue(BackgroundImageSourceProperty, value); }
        }
        /// <summary> 
        /// Button 包含的Text 内容
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            System.Windows.DependencyProperty.Register("Text", typeof(string), typeof(ImageButton), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Button 包含的Text 内容
        /// </summary>
        public string Text
        {
            // Defaults to string.Empty from the metadata, so an unset caption reads as empty, not
            // null.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Registered like the hover brush, with no default value and no change callback, so
        /// setting it runs nothing in this class.
        /// </summary>
        public static readonly DependencyProperty DisableBackgroundBrushProperty =
            System.Windows.DependencyProperty.Register(
            "DisableBackgroundBrush", 
            typeof(Brush),
            typeof(ImageButton), 
            new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Button不可操作状态下的背景色
        /// </summary>
        public Brush DisableBackgroundBrush
        {
            get { return (Brush)GetValue(DisableBackgroundBrushProperty); }
            set { SetValue(DisableBackgroundBrushProperty, value); }
        }
    }
}
