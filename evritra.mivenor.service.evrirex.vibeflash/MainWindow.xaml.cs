/*
 * Main window that creates a FlashOperate when it is built and, as it starts closing, disposes the
 * shared Avatar instance.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.evrirex.flash.common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        Business.FlashOperate oper;

        public MainWindow()
        {
            this.InitializeComponent();
            this.oper = new Business.FlashOperate();
            Loaded += new RoutedEventHandler(this.loaded);
            Closing += Window_Closing;
            Closed += Window_Closed;
        }

        /// <summary>
        /// Cleanup runs on Closing, so it is done before the window is gone.
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Dispose();
        }

        void Window_Closed(object sender, EventArgs e)
        {

        }

        private void loaded(object sender, RoutedEventArgs e)
        {


        }


        public void Dispose()
        {
            Business.Avatar.Instance.DisposeEx();
        }
    }
}
