/*
 * Code-behind for the working-items list. When item drag is off, a mouse down on an item opens a
 * modal configuration window for it. Nothing opens unless the item's detail model reports
 * `NeedConfig`. A visibility handler adjusts the list border and the sort checkbox margin
 * depending on whether the tab control is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure;
using Alsaren.Modules.MeasureModule.View.Config;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Config
{
    /// <summary>
    /// WorkingItemsControl.xaml 的交互逻辑
    /// </summary>
    public partial class WorkingItemsControl : UserControl
    {
        public WorkingItemsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 鼠标点击执行配置窗口
        /// </summary>
        private void ShowItemConfigWindow(RoutedEventArgs e)
        {
            // Each guard in this chain returns silently: no panel view model, no selected folder,
            // no item under the click, or no configuration needed.
            if (DataContext != null && e != null)
            {
                var configViewModels = DataContext as ConfigModePanelVM;
                if (configViewModels != null && configViewModels.SelectedFolder != null)
                {
                    // The item is read from the data context of the element actually clicked,
                    // which item templates inherit from their container.
                    var item = ((FrameworkElement)e.OriginalSource).DataContext as ConfigWorkingItemVM;
                    if (item != null)
                    {
                        var itemConfig = item.ConfigItem.CreateConfigDetailModel();
                        if (itemConfig != null && itemConfig.NeedConfig)
                        {
                            // The configuration view model comes from the selected folder's
                            // working-items panel, so the window edits the item within that
                            // folder.
                            var itemConfigVm = configViewModels.SelectedFolder.WorkingItemsPanelVM.CreateConfigItemVM(itemConfig);
                            if (itemConfigVm != null)
                            {
                                var haveConfigIconParameter = new ConfigItemWindow { DataContext = new ConfigItemWindowVM(itemConfigVm) };
                                // `ShowDialog` blocks until the window closes.
                                haveConfigIconParameter.ShowDialog();
                            }
                        }
                    }
                }
            }
        }

        private void AlsarenListBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking opens configuration only when item drag is off, so a press that starts a
            // drag never also opens the window.
            if (!EnableDragSwitchVm.Instance.EnableItemDrag)
            {
                ShowItemConfigWindow(e);
            }
        }

        private void TabControlName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler tests `Visibility` rather than `IsVisible`. While the tabs show, the
            // list's left border is dropped to 0 and the checkbox moves down by 3.
            if (TabControlName.Visibility == Visibility.Visible)
            {
                AlsarenListBoxName.BorderThickness = new Thickness(0, 1, 1, 1);
                CheckBoxSort.Margin = new Thickness(0, 3, 40, 0);
            }
            else
            {
                AlsarenListBoxName.BorderThickness = new Thickness(1, 1, 1, 1);
                CheckBoxSort.Margin = new Thickness(0, 0, 40, 0);
            }
        }
    }
}
