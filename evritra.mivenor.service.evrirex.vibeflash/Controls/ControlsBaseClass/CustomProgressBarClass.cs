/*
 * Recolors a WPF progress bar by scenario. OnApplyTemplate caches three named borders from the
 * control template. The ProgressBarOperateType setter stores the scenario, then paints the
 * background and value borders or reveals the waiting border. Because the setter uses those cached
 * borders, the template must be applied before the property is assigned.
 */
namespace evritra.mivenor.service.evrirex.vibeflash.Controls.ControlsBaseClass
{
    using System.Windows.Controls;

    /// <summary>
    /// 区分 刷机过程中每个进度条的显示色彩（暂时只用于 Device界面）
    /// </summary>
    public class CustomProgressBarClass : ProgressBar
    {
        /// <summary>
        /// 场景值标志
        /// </summary>
        public static readonly System.Windows.DependencyProperty ProgressBarOperateTypeProperty = System.Windows.DependencyProperty.Register("ProgressBarOperateType", typeof(ProgressBarType), typeof(CustomProgressBarClass));
        /// <summary>
        /// Null until OnApplyTemplate runs, and also null if the template has no part with the
        /// expected name, since the lookup uses as.
        /// </summary>
        private Border Border_bg;
        private Border Border_Value;
        private Border Border_Wait;

        /// <summary>
        /// 暂时添加这么多个场景，后续如果有新需求，继续往其中增添场景色彩
        /// </summary>
        public enum ProgressBarType
        {
            /// <summary>
            /// DownloadRom
            /// </summary>
            DownloadRom = 0,
            /// <summary>
            /// TransmitRom
            /// </summary>
            TransmitRom = 1,
            /// <summary>
            /// UpdatingRom
            /// </summary>
            UpdatingRom = 2,
            /// <summary>
            /// Waitting
            /// </summary>
            Waitting = 3,
            /// <summary>
            /// Other
            /// </summary>
            Other = 4,
        }

        /// <summary>
        /// OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.Border_bg = this.GetTemplateChild("BackgroundBorder") as Border;
            this.Border_Value = this.GetTemplateChild("ValueBorder") as Border;
            this.Border_Wait = this.GetTemplateChild("WaittingBorder") as Border;
        }



        /// <summary>
        /// 场景值配置
        /// </summary>
        public ProgressBarType ProgressBarOperateType
        {
            get
            {
                // Returns DownloadRom until a value is set, because the registration gives no
                // default and 0 is that member.
                return (ProgressBarType)this.GetValue(ProgressBarOperateTypeProperty);
            }
            set
            {
                // Recoloring happens only in this setter: with no change callback registered,
                // values set through bindings, styles or XAML attributes reach the dependency
                // property without running this code.
                this.SetValue(ProgressBarOperateTypeProperty, value);
                // Hidden first so that switching from Waitting to another scenario removes the
                // waiting border; without an applied template this line throws.
                this.Border_Wait.Visibility = System.Windows.Visibility.Collapsed;
                switch (value)
                {
                    // Each case builds new brushes; the background grey is the same in all three,
                    // and only the value fill differs.
                    case ProgressBarType.DownloadRom:
                        this.Border_bg.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(227, 227, 227));   // R=227 G=227 B=227
                        this.Border_Value.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(28, 168, 232));  // R=28 G=168 B= 232
                        break;
                    case ProgressBarType.TransmitRom:
                        this.Border_bg.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(227, 227, 227));   // R=227 G=227 B=227
                        this.Border_Value.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(208, 224, 00));  // R=208 G=224 B=00
                        break;
                    case ProgressBarType.UpdatingRom:
                        this.Border_bg.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(227, 227, 227));   // R=227 G=227 B=227
                        this.Border_Value.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(78, 210, 150));//  R=78 G=210 B=150
                        break;

                    // Shows the waiting border and leaves both colors as the previous scenario set
                    // them.
                    case ProgressBarType.Waitting:
                        this.Border_Wait.Visibility = System.Windows.Visibility.Visible;
                        break;
                    // Other, or any undefined enum value, keeps the waiting border hidden and the
                    // current colors.
                    default:
                        break;
                }
            }
        }
    }
}
