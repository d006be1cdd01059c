/*
 * Presents the exams of a work order and the clip images of the selected scans, and marks which
 * clip image is shown on the live scan image. ExamsWrapper holds both the exam list and the
 * selected exam, so Exams and SelectedExamInfo only forward to it. While the view model is active
 * it listens for area-content changes on the scan image. Each such change, and each call to
 * ClipImagesReloaded, recomputes the selection flag and position indicators of every image in
 * SelectedClipImages. SetSourceExams and UpdateExamsSelection replace the exam list and then pick
 * the exam with the latest ExamDate.
 */
using System;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using System.Linq;
using System.Collections.Generic;
namespace Alsaren.Modules.Remote.View.ViewModels
{
    public class WorkOrderExamsPanelViewModel : ActivableViewModel, IExamsViewModel
    {
        /// <summary>
        /// FilterChanged
        /// </summary>
        public event EventHandler FilterChanged;

        /// <summary>
        /// SourceFolder
        /// </summary>
        public string SourceFolder
        {
            get;set;
        }

        /// <summary>
        /// SelectedClipImages
        /// </summary>
        public FlattenedObservableCollection<ViewModeImage, ClipImage, ScanInfo> SelectedClipImages
        {
            get;
            private set;
        }

        /// <summary>
        /// ExamsWrapper
        /// </summary>
        public ExamsWrapper ExamsWrapper { get; set; }

        /// <summary>
        /// Exams
        /// </summary>
        public ReadOnlyObservableCollection<ExamInfo> Exams
        {
            get
            {
                return ExamsWrapper.Exams;
            }
        }

        /// <summary>
        /// SelectedExamInfo
        /// </summary>
        public ExamInfo SelectedExamInfo
        {
            get
            {
                return this.ExamsWrapper.SelectedExam;
            }
            set
            {
                // Assigning the exam that is already selected raises no change notification.
                if (this.ExamsWrapper.SelectedExam != value)
                {
                    this.ExamsWrapper.SelectedExam = value;
                    this.RaisePropertyChanged(() => SelectedExamInfo);
                }
            }
        }

        /// <summary>
        /// ItemsAction
        /// </summary>
        public ItemSelectActionEnum ItemsAction
        {
            get;
            set;
        }

        /// <summary>
        /// Filter
        /// </summary>
        public Func<ExamInfo, bool> Filter
        {
            get; set;
        }

        /// <summary>
        /// SelectedExamInfos
        /// </summary>
        public ObservableCollection<ExamInfo> SelectedExamInfos
        {
            get;
            private set;
        }

        /// <summary>
        /// Provider
        /// </summary>
        public ArchiveProviderBase Provider
        {
            get;
            private set;
        }

        /// <summary>
        /// ctor
        /// </summary>
        public WorkOrderExamsPanelViewModel(ArchiveProviderBase provider, ReadOnlyObservableCollection<ExamInfo> sourceExams = null)
        {
            this.Provider = provider;

            if (sourceExams == null)
            {
                // A missing source becomes an empty read-only collection, so ExamsWrapper and
                // Exams do not start out with a null list.
                sourceExams = new ObservableCollection<ExamInfo>().AsReadOnly();
            }

            // Exams
            this.ExamsWrapper = new ExamsWrapper(sourceExams);
            this.SelectedExamInfos = new ObservableCollection<ExamInfo>();

            // An existing ViewModeImage matches a ClipImage only when it wraps that very instance;
            // an equal-looking copy does not match.
            Func<ClipImage, ViewModeImage, bool> areImagesSynchronizedExt = (clipImage, viewModeImage) => ReferenceEquals(clipImage, viewModeImage.Image);
            // Flattens the ClipboardImages of each ScanInfo into one list of ViewModeImage
            // wrappers, built by CreateImage and matched to their sources by the reference test
            // above.
            this.SelectedClipImages = new FlattenedObservableCollection<ViewModeImage, ClipImage, ScanInfo>(scan => scan.ClipboardImages, this.CreateImage, areImagesSynchronizedExt);
        }

        /// <summary>
        /// CreateImage
        /// </summary>
        private ViewModeImage CreateImage(ClipImage clipImage)
        {
            // Report-document and OB-graph images get no wrapper: CreateImage returns null for
            // them and a ViewModeImage for every other image type.
            if ((clipImage.ImageType != ReportDocumentImageType.Instance.Id) &&
                (clipImage.ImageType != ObGraphImageType.Instance.Id))
            {
                return new ViewModeImage(clipImage);
            }
            return null;
        }

        /// <summary>
        /// ClipImagesReloaded
        /// </summary>
        public void ClipImagesReloaded()
        {
            // Reuses the area-change handler with null arguments; the handler ignores both and
            // rebuilds all selection and indicator state from the scan image.
            this.OnScanImageImageAreaContentChanged(null, null);
        }

        /// <summary>
        /// OnIsActiveChanged
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            // Subscribes on activation and refreshes at once, so images shown before activation
            // are marked too; on deactivation the handler is detached and the images stop
            // updating.
            if (this.IsActive)
            {
                scanImage.ImageAreaContentChanged += this.OnScanImageImageAreaContentChanged;
                this.OnScanImageImageAreaContentChanged(null, null);
            }
            else
            {
                scanImage.ImageAreaContentChanged -= this.OnScanImageImageAreaContentChanged;
            }
        }

        /// <summary>
        /// OnScanImageImageAreaContentChanged
        /// </summary>
        private void OnScanImageImageAreaContentChanged(object sender, Infrastructure.Collections.CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            var areas = new List<ReferenceAreaEnum>();
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            // Only replay visuals that carry a clip image id can be linked to an image in
            // SelectedClipImages.
            var visuals = scanImage.CurrentVisuals.Values.OfType<IReplayVisual>()
                .Where(visual => !string.IsNullOrEmpty(visual.ClipImageId)).ToList();
            // The visual shown most recently has the latest ImageFirstRunTimestamp; only the image
            // with that id is marked as selected.
            var firstClipImageId = visuals.MaxItems(visual => visual.ImageFirstRunTimestamp).FirstOrDefault();
            // Example: visuals for image A in areas X and Y, and for image B in area Z, with A
            // shown most recently: A is selected with indicators X and Y, and B is unselected with
            // Z. In Single format both images get an empty indicator list.
            foreach (ViewModeImage image in this.SelectedClipImages)
            {
                // set selected when they have the same PHI.
                if (firstClipImageId == null)
                {
                    image.IsSelected = false;
                }
                else
                {
                    // Images are compared by ImageId, not by reference, so only an image whose id
                    // matches the newest visual is selected.
                    image.IsSelected = (firstClipImageId.ClipImageId == image.ImageId);
                }

                // update indicator
                areas.Clear();

                // clear visual indicator while current image format is single view, else persist display visual indicator.
                if (scanImage.DisplayFormat != MultiDisplayFormatEnum.Single)
                {
                    // Matched visuals are removed from the working list once used, so a visual's
                    // area goes to at most one image even if two images share an id;
                    // firstClipImageId was chosen before the loop and is not affected.
                    var indicateVisuals = visuals.FindAll(visual => visual.ClipImageId == image.ImageId);
                    foreach (var visual in indicateVisuals)
                    {
                        visuals.Remove(visual);
                        areas.Add(visual.AreaIndicator);
                    }
                }

                // The same list instance is cleared and refilled for each image before this call.
                image.UpdatePositionIndicate(areas);
            }
        }

        /// <summary>
        /// SelectAll
        /// </summary>
        public void SelectAll()
        {
        }

        /// <summary>
        /// UnSelect
        /// </summary>
        public void UnSelect()
        {
        }

        /// <summary>
        /// SetSourceExams
        /// </summary>
        public void SetSourceExams(ReadOnlyObservableCollection<ExamInfo> sourceExams)
        {
            // The new collection replaces the old one in the wrapper; a null source is stored as
            // it is and leaves no exam selected.
            this.ExamsWrapper.Exams = sourceExams;
            this.RaisePropertyChanged(() =>  this.Exams);
            if (sourceExams != null)
            {
                // Selects the first of the exams that MaxItems returns for the latest ExamDate.
                this.SelectedExamInfo = sourceExams.MaxItems(exam => exam.ExamDate).FirstOrDefault();
            }
            else
            {
                this.SelectedExamInfo = null;
            }
            this.RaisePropertyChanged(() => this.Exams);
        }

        /// <summary>
        /// UpdateExamsSelection
        /// </summary>
        /// <param name="deletedExamId"></param>
        /// <param name="patient"></param>
        public void UpdateExamsSelection(string deletedExamId, PatientInfo patient)
        { 
            // Drops every exam whose ExamId equals deletedExamId and copies the rest into a new
            // collection, so the new list is a snapshot that later changes to the previous source
            // collection do not reach.
            var newExamList = this.ExamsWrapper.Exams.Where(x => x.ExamId != deletedExamId);
            var newExamObservableCollection = new ObservableCollection<ExamInfo>();
            var newExamInfo = newExamList as ExamInfo[] ?? newExamList.ToArray();
            foreach (var exam in newExamInfo)
            {
                newExamObservableCollection.Add(exam);
            }
            this.ExamsWrapper.Exams = newExamObservableCollection.AsReadOnly();
            this.RaisePropertyChanged(() => this.Exams);
            // With no exams left the selection is cleared; otherwise the exam with the latest
            // ExamDate is selected, even when the deleted exam was not the selected one.
            if (!(newExamObservableCollection.Any()))
            {
                this.SelectedExamInfo = null;
            }
            else
            {
                this.SelectedExamInfo = this.ExamsWrapper.Exams.MaxItems(exam => exam.ExamDate).FirstOrDefault();
            }
        }
    }
}
