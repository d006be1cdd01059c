/*
 * Code-behind that follows the current ImageManageViewModel through DataContext changes and
 * scrolls MainScrollViewer back to the top whenever that model raises DataCleared. It also runs
 * the model's ShowMoreCommand when a scroll viewer inside the control reaches the bottom. The
 * DataCleared subscription moves with the DataContext, so at most the current model of this type
 * can reset the scroll position.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// ImageManageView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageManageView : UserControl
    {
        #region 变量

        private ImageManageViewModel _viewModel;
        #endregion

        #region ctor
        /// <summary>
        /// 构造函数
        /// </summary>
        public ImageManageView()
        {
            this.InitializeComponent();
        }
        #endregion

        #region 私有方法
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the previous model first keeps a model that is no longer the
            // DataContext from resetting this view's scroll.
            ImageManageViewModel oldVm = e.OldValue as ImageManageViewModel;
            if (oldVm != null && oldVm != null)
            {
                oldVm.DataCleared -= OnDataCleared;
            }
            ImageManageViewModel newVm = e.NewValue as ImageManageViewModel;
            if (newVm != null)
            {
                this._viewModel = newVm;
                this._viewModel.DataCleared += OnDataCleared;
            }
        }

        private void OnDataCleared(object sender, System.EventArgs e)
        {
            // Invoke runs the scroll on the platform's main dispatcher and blocks the raising
            // thread until it is done, so the UI element is touched on that dispatcher's thread
            // whichever thread raised DataCleared.
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                this.MainScrollViewer.ScrollToTop();
            });
        }


        /// <summary>
        /// 滚动条刷新
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // OriginalSource is the ScrollViewer that actually scrolled, which may be nested.
            // Reaching its exact bottom, e.g. offset 250 of ScrollableHeight 250, runs
            // ShowMoreCommand.
            ScrollViewer scroll = e.OriginalSource as ScrollViewer;

            if (scroll != null && scroll.ScrollableHeight > 0)
            {
                if (scroll.ScrollableHeight.Equals(scroll.VerticalOffset))
                {
                    if (DataContext is ImageManageViewModel viewModel)
                    {
                        viewModel.ShowMoreCommand.Execute(null);
                    }
                }
            }
        }
        #endregion
    }
}
