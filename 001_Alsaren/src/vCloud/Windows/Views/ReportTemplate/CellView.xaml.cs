/*
 * Code-behind for a report-template cell control. The constructor only loads the control's markup
 * through InitializeComponent, and the class adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using System.Media;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// CellView.xaml 的交互逻辑
    /// </summary>
    public partial class CellView : UserControl
    {
        public CellView()
        {
            InitializeComponent();
        }
    }
}
