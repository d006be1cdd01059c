/*
 * Code-behind for the worksheet window, a FunctionWindow that defines three inheritable attached
 * properties: RowHeight, ObInfoHeaderHeight and EditMode. Each has static get and set accessors.
 * Because they inherit down the element tree, a value set on the window or any container reaches
 * every descendant that reads it, without setting it element by element. GenerateViewModel
 * installs a new WorkSheetWindowVM as the DataContext only when the current one is not already
 * that type.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// WorkSheetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WorkSheetWindow : FunctionWindow
    {
        /// <summary>
        /// Defaults to 50. The Inherits option makes a value set on an ancestor visible on its
        /// descendants.
        /// </summary>
        public static readonly DependencyProperty RowHeightProperty = DependencyProperty.RegisterAttached("RowHeight",
                                                                                                  typeof(double),
                                                                                                  typeof(
                                                                                                      WorkSheetWindow),
                                                                                                  new FrameworkPropertyMetadata(50.0, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Defaults to 80 and inherits down the tree in the same way as RowHeight.
        /// </summary>
        public static readonly DependencyProperty ObInfoHeaderHeightProperty = DependencyProperty.RegisterAttached("ObInfoHeaderHeight",
                                                                                                  typeof(double),
                                                                                                  typeof(
                                                                                                      WorkSheetWindow),
                                                                                                  new FrameworkPropertyMetadata(80.0,FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Defaults to false. Because it inherits, setting it once on the window switches edit mode
        /// for every descendant that reads it.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.RegisterAttached("EditMode",
                                                                                                        typeof(bool),
                                                                                                        typeof(
                                                                                                            WorkSheetWindow
                                                                                                            ),
                                                                                                        new
                                                                                                            FrameworkPropertyMetadata(
                                                                                                                false,
                                                                                                                FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// These accessors follow the attached-property naming pattern, so XAML can set
        /// WorkSheetWindow.EditMode on any element. The cast relies on the property being
        /// registered as bool.
        /// </summary>
        public static bool GetEditMode(DependencyObject obj)
        {
            return (bool)obj.GetValue(EditModeProperty);
        }

        public static void SetEditMode(DependencyObject obj, bool value)
        {
            obj.SetValue(EditModeProperty, value);
        }

        public WorkSheetWindow()
        {
            InitializeComponent();
        }

        public static double GetRowHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(RowHeightProperty);
        }

        public static void SetRowHeight(DependencyObject obj, double value)
        {
            obj.SetValue(RowHeightProperty, value);
        }



        /// <summary>
        /// Like the other getters, it reads the value resolved for obj, which may be inherited from
        /// an ancestor rather than set on obj itself.
        /// </summary>
        public static double GetObInfoHeaderHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ObInfoHeaderHeightProperty);
        }

        public static void SetObInfoHeaderHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ObInfoHeaderHeightProperty, value);
        }

        /// <summary>
        /// Overrides the FunctionWindow hook. A DataContext of any other type, including null, is
        /// replaced with a new WorkSheetWindowVM, while an existing WorkSheetWindowVM is kept as it
        /// is.
        /// </summary>
        public override void GenerateViewModel(object dataContext)
        {
            var vm = this.DataContext as WorkSheetWindowVM;
            if (vm == null)
            {
                this.DataContext = new WorkSheetWindowVM();
            }
        }
    }
}
