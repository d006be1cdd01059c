/*
 * Tracks, grouped by patient, the images that are being stored asynchronously and the images whose
 * store failed. The controller's AsyncStoreStart adds an Idle row to that patient's group in the
 * working list, creating the group if needed. The clipboard service's ClipImageCaptured removes
 * the row again, drops groups left empty and, on Fail only, adds a row to that patient's group in
 * the error list. Groups are found by patient Pkey, rows inside a group by image reference. After
 * each change the matching count is recomputed by summing the row counts of all groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Services;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Modules.ArchiveModule.Exporters.V2;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Presentation.ViewModels.StatusInfoModule
{
    /// <summary>
    /// One patient's group of image rows. The patient is taken from the exam at construction and
    /// read again whenever the exam reports an "ImageSize" property change.
    /// </summary>
    public class StatsByPatient : NotificationObject
    {
        /// <summary>
        /// A display row for one image. The source image is kept only so that Remove can find the
        /// row again through Match.
        /// </summary>
        public class ImageItem
        {
            private readonly ClipImageSource _image;
            public string Message { get; private set; }
            public string Details { get; private set; }
            public string Status { get; private set; }

            public ImageItem(ClipImageSource image, StoreStatus status, string details)
            {
                if (image == null) throw new ArgumentNullException("image");
                _image = image;
                // The instance number, the local short time of the capture timestamp and the image
                // type, separated by two spaces each.
                Message = string.Format("{0}  {1}  {2}", ((IClipImageSource)_image).InstanceNumber, _image.TimeStamp.ToLocalTime().ToShortTimeString(), _image.ImageType);
                Details = details;
                // Only Abort, Complete and Fail set a text here; Idle, which the storage view
                // model passes when a store starts, matches no case, so Status stays null.
                switch (status)
                {
                    case StoreStatus.Abort:
                        Status = "AsyncStorage.Abort";
                        break;
                    case StoreStatus.Complete:
                        Status = "AsyncStorage.Complete";
                        break;
                    case StoreStatus.Fail:
                        Status = "AsyncStorage.Fail";
                        break;
                }
            }

            /// <summary>
            /// Compares by reference, so a different ClipImageSource object with equal values does
            /// not match.
            /// </summary>
            public bool Match(ClipImageSource image)
            {
                return ReferenceEquals(_image, image);
            }
        }

        /// <summary>
        /// Backing list changed only by Add and Remove; outside code sees it through the read-only
        /// WorkingItems wrapper.
        /// </summary>
        private readonly ObservableCollection<ImageItem> _workingItems;
        private IPatientInfo _patient;

        public IPatientInfo Patient
        {
            get { return _patient; }
            private set
            {
                // Raises the change only when a different object is assigned.
                if (!ReferenceEquals(_patient, value))
                {
                    _patient = value;
                    RaisePropertyChanged(() => Patient);
                }
            }
        }

        public ReadOnlyObservableCollection<ImageItem> WorkingItems { get; private set; }

        public StatsByPatient(ExamInfo exam)
        {
            Patient = exam.Patient;
            // The exam's change events keep Patient current after construction.
            exam.PropertyChanged += OnExamPropertyChanged;

            _workingItems = new ObservableCollection<ImageItem>();
            WorkingItems = new ReadOnlyObservableCollection<ImageItem>(_workingItems);
        }

        private void OnExamPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any other property name is ignored.
            if (e.PropertyName == "ImageSize")
            {
                // The sender is cast to ExamInfo, so this handler expects to be attached only to
                // ExamInfo instances, as the constructor does.
                var exam = (ExamInfo)sender;
                Patient = exam.Patient;
            }
        }

        public void Add(ClipImageSource image, StoreStatus status, string details)
        {
            // No duplicate check: adding the same image twice gives two rows.
            _workingItems.Add(new ImageItem(image, status, details));
        }

        public void Remove(ClipImageSource image)
        {
            // Removes only the first matching row and stops; if no row matches, nothing changes.
            for (int i = 0; i < _workingItems.Count; i++)
            {
                if (_workingItems[i].Match(image))
                {
                    _workingItems.RemoveAt(i);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// View model holding the working and error lists of patient groups plus their image totals,
    /// fed only by the two events subscribed in the constructor.
    /// </summary>
    public class AsyncStorageStatusVm : ViewModel
    {
        private readonly ObservableCollection<StatsByPatient> _workingItems;
        private readonly ObservableCollection<StatsByPatient> _errorItems;
        /// <summary>
        /// Cached totals, kept equal to the sum of row counts in the matching list after each
        /// handler run.
        /// </summary>
        private int _workingImageCount;
        private int _errorImageCount;

        public ReadOnlyObservableCollection<StatsByPatient> WorkingItems { get; private set; }
        public ReadOnlyObservableCollection<StatsByPatient> ErrorItems { get; private set; }

        public AsyncStorageStatusVm(IAsyncReplayController controller, IClipboardService clipboardService)
        {
            if (controller == null) throw new ArgumentNullException("controller");
            if (clipboardService == null) throw new ArgumentNullException("clipboardService");

            _workingItems = new ObservableCollection<StatsByPatient>();
            _errorItems = new ObservableCollection<StatsByPatient>();
            WorkingItems = new ReadOnlyObservableCollection<StatsByPatient>(_workingItems);
            ErrorItems = new ReadOnlyObservableCollection<StatsByPatient>(_errorItems);

            // From here on, these two handlers are the only code that changes the working list.
            controller.AsyncStoreStart += OnControllerAsyncStoreStart;
            clipboardService.ClipImageCaptured += OnClipboardServiceImageCaptured;
        }

        private void OnClipboardServiceImageCaptured(object sender, ClipImgEventArgs e)
        {
            // The patient is found through the image's scan and exam; with no scan, or an exam
            // that is not an ExamInfo, the handler throws.
            var scan = ((IClipImageSource)e.ClipImage).ScanInfo;
            if (scan == null || !(scan.Exam is ExamInfo))
            {
                throw new InvalidOperationException("Can't find patient from the image.");
            }
            // The image is removed from the working group of the matching patient, and a group
            // left with no rows is removed from the list.
            for (int i = 0; i < _workingItems.Count; i++)
            {
                if (_workingItems[i].Patient.Pkey == scan.Exam.Patient.Pkey)
                {
                    _workingItems[i].Remove(e.ClipImage);
                    if (_workingItems[i].WorkingItems.Count == 0)
                    {
                        _workingItems.RemoveAt(i);
                    }
                }
            }
            // Recomputed from scratch, e.g. groups with 2 and 3 rows give 5.
            WorkingImageCount = WorkingItems.Aggregate(0, (sum, next) => sum + next.WorkingItems.Count);
            // Abort and Complete only take the image out of the working list; only Fail records it
            // as an error.
            if (e.StoreStatus == StoreStatus.Fail)
            {
                StatsByPatient errors = null;
                // Reuses the error group of the same patient Pkey, or creates one below.
                foreach (StatsByPatient exam in _errorItems)
                {
                    if (exam.Patient.Pkey == scan.Exam.Patient.Pkey)
                    {
                        errors = exam;
                        break;
                    }
                }
                if (errors == null)
                {
                    errors = new StatsByPatient((ExamInfo) scan.Exam);
                    _errorItems.Add(errors);
                }
                // The store's error message becomes the row's Details.
                errors.Add(e.ClipImage, e.StoreStatus, e.ErrorMessage);
                ErrorImageCount = ErrorItems.Aggregate(0, (sum, next) => sum + next.WorkingItems.Count);
            }
        }

        /// <summary>
        /// Drops all error groups; the count is set to 0 directly, which equals the sum over an
        /// empty list.
        /// </summary>
        public void ClearErrors()
        {
            _errorItems.Clear();
            ErrorImageCount = 0;
        }

        private void OnControllerAsyncStoreStart(object sender, Infrastructure.CustomEventArgs.NotifyEventArgs<ClipImageSource> e)
        {
            // Same patient lookup and same exception as the capture handler.
            var scan = ((IClipImageSource)e.Instance).ScanInfo;
            if (scan == null || !(scan.Exam is ExamInfo))
            {
                throw new InvalidOperationException("Can't find patient from the image.");
            }
            StatsByPatient item = null;
            // Finds the working group for this patient by Pkey, or creates and appends one.
            foreach (StatsByPatient exam in _workingItems)
            {
                if (exam.Patient.Pkey == scan.Exam.Patient.Pkey)
                {
                    item = exam;
                    break;
                }
            }
            if (item == null)
            {
                item = new StatsByPatient((ExamInfo) scan.Exam);
                _workingItems.Add(item);
            }
            // A started store has no status text and no details yet.
            item.Add(e.Instance, StoreStatus.Idle, null);
            WorkingImageCount = WorkingItems.Aggregate(0, (sum, next) => sum + next.WorkingItems.Count);
        }

        public int WorkingImageCount
        {
            get { return _workingImageCount; }
            private set
            {
                if (_workingImageCount != value)
                {
                    _workingImageCount = value;
                    RaisePropertyChanged(() => WorkingImageCount);
                }
            }
        }

        public int ErrorImageCount
        {
            get { return _errorImageCount; }
            private set
            {
                if (_errorImageCount != value)
                {
                    _errorImageCount = value;
                    RaisePropertyChanged(() => ErrorImageCount);
                }
            }
        }
    }
}
