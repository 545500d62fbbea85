/*
 * Shows a progress window whose bar mirrors the shared static
 * SettingSolarRecByPolynRange.processvalue. Dosomething starts a 10 ms Windows Forms timer, and
 * each tick copies that value into MyProcessBar; SetValue performs the same copy once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Runtime.InteropServices;//引用此空I
using System.Windows.Interop;
using System.Windows.Threading;

namespace PridaLor
{
    /// <summary>
    /// ProcessBar.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessBar : Window
    {
        /// <summary>
        /// Last progress value read from SettingSolarRecByPolynRange.processvalue.
        /// </summary>
        public double value;
        System.Windows.Forms.Timer mytime;
        public ProcessBar()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Polls the shared value rather than being notified, so the bar changes only on timer
        /// ticks.
        /// </summary>
        private void Mytime_Tick(object sender, EventArgs e)
        {
            value = SettingSolarRecByPolynRange.processvalue;
            this.MyProcessBar.Value = value;
        }

        private void MyProcessBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }
        private void SetValue()
        {
            value = SettingSolarRecByPolynRange.processvalue;
            this.MyProcessBar.Value = value;
        }
        private void Dosomething()
        {
            this.mytime = new System.Windows.Forms.Timer();
            this.mytime.Enabled = true;
            // A 10 ms interval allows at most about 100 updates per second.
            this.mytime.Interval = 10;
            this.mytime.Tick += new EventHandler(Mytime_Tick);
            this.mytime.Start();
            // Invoke runs DoEvents synchronously on the window's dispatcher thread, pumping queued
            // messages once.
            this.Dispatcher.Invoke(new Action(() =>
            {
                System.Windows.Forms.Application.DoEvents();
            }));

        }
    }
}
