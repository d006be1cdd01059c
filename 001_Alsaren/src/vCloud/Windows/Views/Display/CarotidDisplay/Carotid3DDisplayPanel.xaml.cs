/*
 * Code-behind for a user control whose only work is building its XAML-defined content in the
 * constructor. It adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels;

namespace vCloud.Windows.Views.Display.CarotidDisplay
{
    /// <summary>
    /// Carotid3DDisplayPanel.xaml 的交互逻辑
    /// </summary>
    public partial class Carotid3DDisplayPanel : UserControl
    {
        public Carotid3DDisplayPanel()
        {
            InitializeComponent();
        }
    }
}
