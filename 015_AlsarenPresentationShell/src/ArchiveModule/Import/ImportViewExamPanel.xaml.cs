/*
 * Shows exams in a list box that copies its selection into the ExamsPanelViewModel found in
 * DataContext and filters its items with that view model's Filter delegate. The ItemsAction
 * dependency property lets a binding select or clear every item, and the SelectionChanged handler
 * then copies the new selection back. When the view model raises FilterChanged, the list's
 * collection view is refreshed so the filter handler runs again for each item. The FilterChanged
 * subscription follows DataContext changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;


namespace Alsaren.Presentation.Shell.ArchiveModule.Import
{
    /// <summary>
    /// ImportViewExamPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ImportViewExamPanel : UserControl
    {
        /// <summary>
        /// Defaults to None. The callback fires only when the value actually changes, so setting
        /// SelectAll twice in a row selects only once.
        /// </summary>
        public static readonly DependencyProperty ItemsActionProperty = DependencyProperty.Register("ItemsAction", typeof(ItemSelectActionEnum), typeof(ImportViewExamPanel), new PropertyMetadata(ItemSelectActionEnum.None, OnItemsActionPropertyChanged));

        public ItemSelectActionEnum ItemsAction
        {
            get { return (ItemSelectActionEnum) GetValue(ItemsActionProperty); }
            set { SetValue(ItemsActionProperty, value); }
        }

        /// <summary>
        /// Read from DataContext on each access. It is null whenever DataContext is not an
        /// ExamsPanelViewModel, and the selection handler then does nothing.
        /// </summary>
        public IList<ExamInfo> SelectedExams
        {
            get
            {
                var vm = DataContext as ExamsPanelViewModel;
                return vm != null ? vm.SelectedExamInfos : null;
            }
        }

        public ImportViewExamPanel()
        {
            InitializeComponent();
        }

        private void AlsarenListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (SelectedExams != null)
            {
                // The list is rebuilt from scratch on every change rather than patched, so it
                // mirrors listBox.SelectedItems in that collection's order.
                SelectedExams.Clear();

                foreach (var selectedItem in listBox.SelectedItems)
                {
                    SelectedExams.Add((ExamInfo)selectedItem);
                }
            }
        }

        private static void OnItemsActionPropertyChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var uc = (ImportViewExamPanel) sender;
            // Any other value, including None, leaves the current selection as it is.
            switch ((ItemSelectActionEnum)args.NewValue)
            {
                case ItemSelectActionEnum.SelectAll:
                    uc.lstExames.SelectAll();
                    break;
                case ItemSelectActionEnum.SelectNone:
                    uc.lstExames.UnselectAll();
                    break;
            }
        }

        private void CollectionViewSourceFilter(object sender, FilterEventArgs e)
        {
            var vm = this.DataContext as ExamsPanelViewModel;
            if (vm != null && vm.Filter != null)
            {
                e.Accepted = vm.Filter((ExamInfo)e.Item);
            }
            else
            {
                // With no view model or no Filter delegate, every exam is accepted.
                e.Accepted = true;
            }
        }

        private void lstExames_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldDataContext = e.OldValue as ExamsPanelViewModel;
            if (oldDataContext != null)
            {
                // The handler is detached here so a replaced view model can no longer refresh this
                // list.
                oldDataContext.FilterChanged -= OnExamsFilterChanged;
            }
            var newDataContext = e.NewValue as ExamsPanelViewModel;
            if (newDataContext != null)
            {
                newDataContext.FilterChanged += OnExamsFilterChanged;
            }
        }

        private void OnExamsFilterChanged(object sender, System.EventArgs args)
        {
            ((lstExames.ItemsSource as CollectionView)).Refresh();
        }
    }
}
