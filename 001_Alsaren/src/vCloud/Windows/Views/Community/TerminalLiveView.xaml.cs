/*
 * User control that places a terminal's live view in a ChatTableView grid and toggles full screen
 * on double-click.
 */
using System.Windows.Controls;
using System.Windows.Input;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Interaction logic for TerminalLiveView.xaml
    /// </summary>
    public partial class TerminalLiveView : UserControl
    {
        public TerminalLiveView()
        {
            InitializeComponent();
        }

        private void TerminalLiveView_OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            var parent = UIHelper.FindVisualParent<ChatTableView>(this);
            if (parent != null)
            {
                // The view counts as full width only when its width exactly equals the parent's.
                // Any difference, even a fraction of a pixel, puts it in the single cell at column
                // 1, row 1. Equal widths make it span three columns and three rows from the
                // top-left cell.
                var compareWidth = System.Math.Abs(parent.ActualWidth - ActualWidth);
                if (compareWidth > 0)
                {
                    Grid.SetColumn(this, 1);
                    Grid.SetRow(this, 1);
                    Grid.SetColumnSpan(this, 1);
                    Grid.SetRowSpan(this, 1);
                }
                else
                {
                    Grid.SetColumn(this, 0);
                    Grid.SetRow(this, 0);
                    Grid.SetColumnSpan(this, 3);
                    Grid.SetRowSpan(this, 3);
                }
            }
        }

        private void TerminalLiveView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // IsChecked is a nullable bool. In the indeterminate (null) state a double-click
            // leaves the toggle alone; otherwise it flips it.
            if (FullScreenButton.IsChecked != null)
            {
                FullScreenButton.IsChecked = !FullScreenButton.IsChecked;
            }
        }
    }
}
