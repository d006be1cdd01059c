/*
 * Holds the tabs for one exam record. It starts with only the reports tab and adds or removes the
 * exam data and local images tabs as IsFinished changes. Setting IsFinished also passes the flag
 * to the reports tab and selects the first remaining tab.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using System.Linq;
using System.Windows;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ExamRecordDetailViewModel : TabControlViewModel
    {
        private readonly ExamDatasViewModel _examDatasViewModel;
        private readonly LocalExamImagesViewModel _localExamImagesViewModel;
        private readonly ReportsTabItemViewModel _reportsTabItemViewModel;


        public bool IsFinished
        {
            get { return _isFinished; }
            // There is no change check, so every assignment, even of the same value, rebuilds the
            // tab set and resets the selection to the first tab.
            set
            {
                _isFinished = value;
                if (_isFinished)
                {
                    // Finished records keep only the reports tab. Remove on an absent tab does
                    // nothing, so setting true repeatedly causes no error.
                    TabItems.Remove(_examDatasViewModel);
                    TabItems.Remove(_localExamImagesViewModel);
                }
                else
                {
                    // Local images is inserted at index 0 before exam data is, which gives the
                    // order exam data, local images, reports. The Contains checks stop duplicates
                    // when false is set again.
                    if (!TabItems.Contains(_localExamImagesViewModel))
                    {
                        TabItems.Insert(0, _localExamImagesViewModel);
                    }
                    if (!TabItems.Contains(_examDatasViewModel))
                    {
                        TabItems.Insert(0, _examDatasViewModel);
                    }
                }
                _reportsTabItemViewModel.IsFinished = _isFinished;
                SelectedTabItem = TabItems.FirstOrDefault(); 
            }
        }


        public ExamDatasViewModel ExamDatasViewModel => _examDatasViewModel;

        public ReportsTabItemViewModel ReportsTabItemViewModel => _reportsTabItemViewModel;
        private bool _isFinished;

        public ExamRecordDetailViewModel()
        {
            _examDatasViewModel = new ExamDatasViewModel();
            _localExamImagesViewModel = new LocalExamImagesViewModel();
            _reportsTabItemViewModel = new ReportsTabItemViewModel();
            TabItems.Add(_reportsTabItemViewModel);
        }

        public override void Dispose()
        {
            foreach (var item in TabItems)
            {
                item.Dispose();
            }
        }
    }

}
