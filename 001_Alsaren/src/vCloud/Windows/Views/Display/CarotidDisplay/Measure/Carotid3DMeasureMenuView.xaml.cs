/*
 * Handles presses on measurement menu items so each press selects that item in its list box, even
 * when it is already selected.
 */
using System.Windows.Controls;
using System.Windows.Input;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Measure
{
    /// <summary>
    /// Carotid3DMeasureMenuView.xaml 的交互逻辑
    /// </summary>
    public partial class Carotid3DMeasureMenuView : UserControl
    {
        public Carotid3DMeasureMenuView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing SelectedItem before selecting again turns a click on the already selected item
        /// into a real selection change. For a Grid, the handler walks up to the enclosing
        /// ListBoxItem and ListBox and selects the item's Content. For a ListBoxItem, it sets
        /// IsSelected directly.
        /// </summary>
        private void ItemOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid grid)
            {
                var findVisualParent = grid.FindVisualParent<ListBoxItem>();
                var findVisualParent2 = findVisualParent.FindVisualParent<ListBox>();
                if (findVisualParent2 != null)
                {
                    findVisualParent2.SelectedItem = null;
                }

                findVisualParent2.SelectedItem = findVisualParent.Content;
                return;
            }

            if (sender is ListBoxItem listBoxItem)
            {
                var findVisualParent3 = listBoxItem.FindVisualParent<ListBox>();
                if (findVisualParent3 != null)
                {
                    findVisualParent3.SelectedItem = null;
                }

                listBoxItem.IsSelected = true;
            }
        }
    }
}
