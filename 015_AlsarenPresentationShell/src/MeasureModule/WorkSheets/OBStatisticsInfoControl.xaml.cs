/*
 * Code-behind for a user control that exposes a Columns dependency property of type
 * GridViewColumnCollection and otherwise only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// OBStatisticsInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class OBStatisticsInfoControl : UserControl
    {
        /// <summary>
        /// The default collection is created once in the metadata. Every control instance that
        /// never sets Columns therefore shares that same collection object.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty
            = DependencyProperty.Register("Columns", typeof(GridViewColumnCollection), typeof(OBStatisticsInfoControl),
                                          new UIPropertyMetadata(new GridViewColumnCollection()));

        public GridViewColumnCollection Columns
        {
            get { return (GridViewColumnCollection)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        /// <summary>
        /// InitializeComponent loads the control's XAML. It must run before any named parts of the
        /// control are used.
        /// </summary>
        public OBStatisticsInfoControl()
        {
            this.InitializeComponent();
        }
    }
}
