/*
 * Code-behind for a user control that exposes a Columns dependency property, so XAML can bind a
 * GridViewColumnCollection into it.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    /// <summary>
    /// OBStatisticsInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class OBStatisticsInfoControl : UserControl
    {
        public OBStatisticsInfoControl()
        {
            InitializeComponent();
        }

        public GridViewColumnCollection Columns
        {
            get { return (GridViewColumnCollection)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        /// <summary>
        /// The default collection is created once at registration, so every control instance that
        /// never sets Columns shares that same collection object.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(GridViewColumnCollection), typeof(OBStatisticsInfoControl), new UIPropertyMetadata(new GridViewColumnCollection()));
    }
}
