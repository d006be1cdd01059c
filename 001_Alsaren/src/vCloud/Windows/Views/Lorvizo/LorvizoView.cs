/*
 * Code-behind for the exam-record tab that reacts to a LorvizoTabViewModel's events and drives a
 * hover flag on record rows. A list refresh scrolls the grid back to the top, and scrolling to the
 * very bottom runs SearchMoreCommand. IsFilterOpen turns on while the mouse is over the panel or
 * list of the selected record. Closing from the panel is delayed so that moving into the list
 * cancels it, and the isHide and pnl fields carry this state between the four mouse handlers.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// LorvizoView.xaml 的交互逻辑
    /// </summary>
    public partial class LorvizoView : ClientContentView
    {
        /// <summary>
        /// Set only when DataContext becomes a LorvizoTabViewModel, and kept so OnClosedRequest can
        /// unsubscribe.
        /// </summary>
        private LorvizoTabViewModel _viewModel;
        private readonly IExamRecordManager _examRecordManager;

        public LorvizoView()
        {
            InitializeComponent();
            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            // For the Carotid OEM case, the upload-state column header is replaced with the
            // translated text of State.
            if (OemHelper.IsCarotid)
            {
                ReportUploadStateDataGrid.Header = TranslateHelper.Translate("State");
            }
        }

        protected override void OnViewModelChanged()
        {
            if (DataContext is LorvizoTabViewModel viewModel)
            {
                _viewModel = viewModel;
                _viewModel.ExamRecordRefresh += OnExamRecordRefresh;
                _viewModel.LocalMiningModeIsRunning += OnLocalMiningModeIsRunning;
            }

            base.OnViewModelChanged();
        }

        private void OnLocalMiningModeIsRunning(object sender, bool e)
        {
            // True applies the plain line button style and false the blue underlined one;
            // FindResource throws if a key is not found.
            if (e)
            {
                this.BtnLocalMiningMode.Style = (Style)this.FindResource("LineTextButtonStyle");
            }
            else
            {
                this.BtnLocalMiningMode.Style = (Style)this.FindResource("UnderLineTextButtonBlueStyle");
            }
        }

        private void OnExamRecordRefresh(object sender, System.EventArgs e)
        {
            // Visual-tree access must happen on the UI thread, so the scroll reset runs through
            // the main dispatcher.
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                //重置滚动条到顶部
                var scrollViewer = DataGridName.FindVisualChild<ScrollViewer>();

                scrollViewer?.ScrollToTop();
            });
        }

        /// <summary>
        /// SearchMoreCommand runs only when the grid can scroll and the offset exactly equals
        /// ScrollableHeight: with a height of 500, an offset of 500 triggers it and 499.5 does not.
        /// A grid with nothing to scroll never triggers it.
        /// </summary>
        private void DataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var currScrollView = e.OriginalSource as ScrollViewer;

            if (currScrollView != null)
            {
                // ScrollableHeight为此控件内容（Text属性）的高度
                if (currScrollView.ScrollableHeight > 0)
                {
                    // VerticalOffset为此控件已偏移量（相对于控件Text属性）
                    if (currScrollView.ScrollableHeight.Equals(currScrollView.VerticalOffset))
                    {
                        if (DataContext is LorvizoTabViewModel tabViewModel)
                        {
                            tabViewModel.SearchMoreCommand.Execute(null);
                        }
                    }
                }
            }
        }


        protected override void OnClosedRequest(object sender, System.EventArgs eventArgs)
        {
            if (_viewModel != null)
            {
                _viewModel.ExamRecordRefresh -= OnExamRecordRefresh;
            }
            base.OnClosedRequest(sender, eventArgs);
        }

        private bool isHide;
        private StackPanel pnl;

        /// <summary>
        /// Clearing isHide cancels a pending close from SetPanel, and the flag opens only when the
        /// row's record Id matches the manager's selected record.
        /// </summary>
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            isHide = false;
            pnl = sender as StackPanel;
            var viewModel = pnl.DataContext as ExamRecordViewModel;

            if (viewModel != null)
            {
                if (viewModel.ExamRecord == null || _examRecordManager.SelectedExamRecord == null ||
                    viewModel.ExamRecord.Id != _examRecordManager.SelectedExamRecord?.Id)
                {
                    return;
                }
                viewModel.IsFilterOpen = true;
            }
        }

        /// <summary>
        /// Marks the row for closing but leaves the actual close to SetPanel.
        /// </summary>
        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            pnl = sender as StackPanel;
            var viewModel = pnl.DataContext as ExamRecordViewModel;

            if (viewModel != null)
            {
                isHide = true;
                SetPanel(viewModel);
            }
        }

        private async void SetPanel(ExamRecordViewModel viewModel)
        {
            await Task.Run(() =>
            {
                // The 10 ms pause lets a MouseEnter on the list clear isHide first, so the flag
                // stays open while crossing from panel to list. IsFilterOpen is set from a pool
                // thread here.
                Thread.Sleep(10);
                if (isHide)
                {
                    viewModel.IsFilterOpen = false;
                }
            });
        }

        private void ListBox_MouseEnter(object sender, MouseEventArgs e)
        {
            isHide = false;
            // Uses pnl from the last panel enter or leave, so the list acts on the row that was
            // hovered.
            var viewModel = pnl.DataContext as ExamRecordViewModel;

            if (viewModel != null)
            {
                if (viewModel.ExamRecord == null || _examRecordManager.SelectedExamRecord == null ||
                    viewModel.ExamRecord.Id != _examRecordManager.SelectedExamRecord?.Id)
                {
                    return;
                }
                viewModel.IsFilterOpen = true;
            }
        }

        /// <summary>
        /// Leaving the list closes at once, without the panel's delay.
        /// </summary>
        private void ListBox_MouseLeave(object sender, MouseEventArgs e)
        {
            var viewModel = pnl.DataContext as ExamRecordViewModel;

            if (viewModel != null)
            {
                viewModel.IsFilterOpen = false;
            }
        }
    }
}
