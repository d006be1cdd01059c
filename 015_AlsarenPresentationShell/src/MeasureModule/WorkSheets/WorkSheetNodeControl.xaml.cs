/*
 * Code-behind for a user control that does nothing beyond loading its XAML in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// WorkSheetNodeControl.xaml 的交互逻辑
    /// </summary>
    public partial class WorkSheetNodeControl : UserControl
    {
        public WorkSheetNodeControl()
        {
            this.InitializeComponent();
        }
    }
}
