/*
 * Fills a fixed list of five strings and a height of 24, then makes the control its own
 * DataContext so its XAML bindings resolve against these properties.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace evritra.mivenor.service.evrirex.flash.Controls
{
    /// <summary>
    /// UserControl1.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        public UserControl1()
        {
            InitializeComponent();
            TbHeight = 24.0;
            Items = new List<string>() {
                "aaaa",
                "bbbb",
                "cccc",
                "dddd",
                "eeee"
            };
            // This runs last, after the values exist. The properties raise no change notification,
            // so reassigning them later does not update existing bindings.
            this.DataContext = this;
        }

        public double TbHeight { get; set; }
        public List<string> Items { get; set; }
    }
}
