using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.UI;

namespace PridaLor
{
    /// <summary>
    /// TopoSurfaceSimulationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TopoSurfaceSimulationWindow : Window
    {
        TopoSurfaceSimulation handler;
        ExternalEvent externalEvent;
        internal TopoSurfaceSimulationWindow(TopoSurfaceSimulation handler, ExternalEvent externalEvent)
        {
            InitializeComponent();
            this.handler = handler;
            this.externalEvent = externalEvent;
        }

        private void Button_Simulate_Click(object sender, RoutedEventArgs e)
        {
            handler.MaxAngle = Convert.ToDouble(TextBox_MaxAngle.Text);
            handler.NSDir = Convert.ToDouble(TextBox_NSDir.Text);
            handler.ESDir = Convert.ToDouble(TextBox_ESDir.Text);
            // Local (Beijing) times: the handler matches them to the sun frames.
            handler.StartTime = Convert.ToDateTime(TextBox_StartTime.Text);
            handler.EndTime = Convert.ToDateTime(TextBox_EndTime.Text);
            // One material per colour: usable, out of slope and direction, unlit, the rest.
            handler.colors = new List<Color> { Colors.Green, Colors.Red, Colors.Gray, Colors.Yellow };
            externalEvent.Raise();
        }
    }
}
