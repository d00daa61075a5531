/*
 * Code-behind for a user control that binds to itself. It sets a fixed text block height of 24 and
 * five sample strings, then makes itself its own DataContext.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using evritra.mivenor.service.evrirex.flash.ViewModels;
using evritra.themes.generic;

namespace evritra.mivenor.service.evrirex.flash
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : UserControl, IDisposable
    {
        public MainView()
        {
            InitializeComponent();
            TbHeight = 24;
            Items = new List<string>() { "aaaa", "bbbb", "cccc", "dddd", "eeee" };
            // Self-binding lets the XAML reach TbHeight and Items directly. A DataContext assigned
            // afterwards, for example in an object initializer, replaces it.
            this.DataContext = this; 
        }

        public MainView(string adbPath):this()
        {
        }

        public double TbHeight { get; set; }
        public List<string> Items { get; set; }

        #region IDisposable Support
        public void Dispose()
        {
        }
        #endregion
    }
}
