/*
 * Shows exam data download progress in a modal page as a three-level tree: a record entry per exam
 * record, a data entry per exam data Id under it, and a file entry per image quality under that.
 * Each ExamDataDownloadInfoChanged event from the exam data manager finds or creates the matching
 * node and changes the bound collections on the main dispatcher, with the newest record first.
 * After each event the page's visibility and overall status are recomputed. Dispose unsubscribes
 * from the manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class DownloadStatusViewModel : ModalPageViewModel, IDownloadStatusPageViewModel
    {
        private readonly IExamDataManager _examDataManager;
        private readonly IPlatformManager _platformManager;

        /// <summary>
        /// Set only when an event updates an existing file entry, and then to that event's
        /// progress, so it is not an aggregate across files. Changes of 0.01 or less are ignored.
        /// </summary>
        private double _totalProgress;
        public double TotalProgress
        {
            get
            {
                return _totalProgress;
            }
            set
            {
                if (Math.Abs(_totalProgress - value) > 0.01)
                {
                    _totalProgress = value;
                    OnPropertyChanged(() => TotalProgress);
                }
            }
        }

        private DownloadState _totalStatus;
        public DownloadState TotalStatus
        {
            get
            {
                return _totalStatus;
            }
            set
            {
                if (_totalStatus != value)
                {
                    _totalStatus = value;
                    OnPropertyChanged(() => TotalStatus);
                }
            }
        }

        public ObservableCollection<DownloadRecordInfoViewModel> RecordInfoes { get; }

        public DownloadStatusViewModel() : base()
        {
            RecordInfoes = new ObservableCollection<DownloadRecordInfoViewModel>();
            _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            _examDataManager.ExamDataDownloadInfoChanged += OnExamDataDownloadProgressChanged;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // No records exist yet, so the page starts hidden until the first event adds one.
            IsVisible = RecordInfoes.Any();
        }

        /// <summary>
        /// The lookup goes down from record to exam data Id to image quality. A miss at any level
        /// creates the missing node from this event's values and stops there. Only an existing file
        /// entry gets its progress and status updated.
        /// </summary>
        private void OnExamDataDownloadProgressChanged(object sender, ExamDataDownloadArgs args)
        {
            var examRecordId = args.ExamData.ExamRecordId;
            var imageQuality = args.ImageQuality;
            var examDataId = args.ExamData.Id;
            var index = args.ExamData.Index;
            var progress = args.Progress;
            var isCine = args.ExamData.IsMovie;
            var status = args.ExamData.DownloadState;
            var infoViewModel = RecordInfoes.FirstOrDefault(x => x.ExamRecordId == examRecordId);
            if (infoViewModel != null)
            {
                var dataInfo = infoViewModel.DataInfoes.FirstOrDefault(x => x.ExamDataId == examDataId);
                if (dataInfo != null)
                {
                    var fileInfo = dataInfo.FileInfoes.FirstOrDefault(x => x.ImageQuality == imageQuality);
                    if (fileInfo != null)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            // A Downloaded event marks every quality of this exam data as
                            // Downloaded, not just the one reported.
                            if (status == DownloadState.Downloaded)
                            {
                                foreach (var item in dataInfo.FileInfoes)
                                {
                                    item.Status = status;
                                }
                            }

                            fileInfo.Progress = progress;
                            fileInfo.Status = status;
                            TotalProgress = progress;
                        });
                    }
                    else
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            dataInfo.FileInfoes.Add(new DownloadFileInfoViewModel(imageQuality, progress, isCine, index) { Status = status });
                        });
                    }
                }
                else
                {
                    // New nodes are built off the dispatcher and only attached to the bound tree
                    // on it.
                    var newDataInfo = new DownloadDataInfoViewModel(examDataId);
                    newDataInfo.FileInfoes.Add(new DownloadFileInfoViewModel(imageQuality, progress, isCine, index) { Status = status });
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        infoViewModel.DataInfoes.Add(newDataInfo);
                    });
                }
            }
            else
            {
                var newDataInfo = new DownloadDataInfoViewModel(examDataId);
                newDataInfo.FileInfoes.Add(new DownloadFileInfoViewModel(imageQuality, progress, isCine, index) { Status = status });

                var newInfo = new DownloadRecordInfoViewModel(examRecordId, args.PatientName);
                newInfo.DataInfoes.Add(newDataInfo);
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    // Inserting at index 0 keeps the most recently seen record at the top.
                    RecordInfoes.Insert(0, newInfo);
                });
            }

            _platformManager.MainDispatcher.Invoke(() =>
            {
                IsVisible = RecordInfoes.Any();
                // The overall state is DownloadFailed only when every record has at least one
                // failed file. Example: if record A has a failed file and record B has none, the
                // overall state comes from the current event's status below.
                if (RecordInfoes.All(x => x.DataInfoes.Any(y => y.FileInfoes.Any(z => z.Status == DownloadState.DownloadFailed))))
                {
                    TotalStatus = DownloadState.DownloadFailed;
                }
                else
                {
                    // Otherwise the overall state follows this event alone: Downloading and a
                    // failure show as such, any other status as Downloaded.
                    if (status == DownloadState.Downloading || status == DownloadState.DownloadFailed)
                    {
                        TotalStatus = status;
                    }
                    else
                    {
                        TotalStatus = DownloadState.Downloaded;
                    }
                }
            });
        }
        /// <summary>
        /// Unsubscribes first so the exam data manager stops calling into this page.
        /// </summary>
        public override void Dispose()
        {
            _examDataManager.ExamDataDownloadInfoChanged -= OnExamDataDownloadProgressChanged;
            base.Dispose();
        }
    }

    /// <summary>
    /// Top node of the tree, keyed by ExamRecordId. The patient name comes from the event that
    /// created the node.
    /// </summary>
    public class DownloadRecordInfoViewModel : ViewModel
    {
        public string ExamRecordId { get; }
        public string PatientName { get; }
        public ObservableCollection<DownloadDataInfoViewModel> DataInfoes { get; }

        public DownloadRecordInfoViewModel(string examRecordId, string patientName)
        {
            ExamRecordId = examRecordId;
            PatientName = patientName;
            DataInfoes = new ObservableCollection<DownloadDataInfoViewModel>();
        }
    }

    /// <summary>
    /// Middle node, keyed by exam data Id. It has no base class and raises no change notifications
    /// of its own; only its collection does.
    /// </summary>
    public class DownloadDataInfoViewModel
    {
        public string ExamDataId { get; }
        public ObservableCollection<DownloadFileInfoViewModel> FileInfoes { get; }

        public DownloadDataInfoViewModel(string examDataId)
        {
            ExamDataId = examDataId;
            FileInfoes = new ObservableCollection<DownloadFileInfoViewModel>();
        }
    }

    /// <summary>
    /// Leaf node for one image quality of one exam data. Progress and Status notify only on change,
    /// and Progress needs a difference above 0.01.
    /// </summary>
    public class DownloadFileInfoViewModel : ViewModel
    {
        private double _progress;
        private DownloadState _status;

        public ImageQuality ImageQuality { get; }
        public double Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                if (Math.Abs(_progress - value) > 0.01)
                {
                    _progress = value;
                    OnPropertyChanged(() => Progress);
                }
            }
        }

        public bool IsCine { get; }
        public int Index { get; }

        public DownloadState Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(() => Status);
                }
            }
        }

        public DownloadFileInfoViewModel(ImageQuality imageQuality, double progress, bool isCine, int index)
        {
            ImageQuality = imageQuality;
            // This goes through the setter, so a starting progress of 0.01 or less leaves the
            // field at its default 0 and raises no notification.
            Progress = progress;
            IsCine = isCine;
            Index = index;
        }
    }
}
