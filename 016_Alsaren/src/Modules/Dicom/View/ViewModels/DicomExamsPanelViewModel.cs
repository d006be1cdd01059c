/*
 * Holds the exam list shown for one patient and the clip images of the selected scans, and marks
 * which clip image the scan image is replaying. An ExamsWrapper carries the exam collection and
 * the current exam, and SetSourceExams and UpdateExamsSelection replace that collection and select
 * the newest exam by ExamDate. SelectedClipImages flattens each ScanInfo's ClipboardImages into
 * ViewModeImage items through CreateImage. While the panel is active,
 * OnScanImageImageAreaContentChanged runs on every image-area change of the probe manager's scan
 * image. It sets each image's IsSelected flag and the display areas it occupies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule.OBGraphs;

namespace Alsaren.Modules.Dicom.View.ViewModels
{
    public class DicomExamsPanelViewModel : ActivableViewModel, IExamsViewModel
    {
        public event EventHandler FilterChanged;

        #region Public Properties

        public string SourceFolder { get; set; }

        /// <summary>
        /// Items are matched back to their ClipImage by the link function built in the constructor,
        /// so it is read-only from outside.
        /// </summary>
        public FlattenedObservableCollection<ViewModeImage, ClipImage, ScanInfo> SelectedClipImages { get; private set; } 

        public ExamsWrapper ExamsWrapper { get; set; }

        public ReadOnlyObservableCollection<ExamInfo> Exams
        {
            get { return ExamsWrapper.Exams; }
        }

        public ExamInfo SelectedExamInfo
        {
            get { return ExamsWrapper.SelectedExam; }
            set
            {
                if (ExamsWrapper.SelectedExam != value)
                {
                    ExamsWrapper.SelectedExam = value;
                    RaisePropertyChanged(() => SelectedExamInfo);
                }
            }
        }

        public ItemSelectActionEnum ItemsAction { get; set; }

        #endregion

        #region IArchiveViewModel Members

        public Func<ExamInfo, bool> Filter { get; set; }
                
        #endregion
        
        #region Private Methods
        /// <summary>
        /// A null sourceExams is replaced by an empty read-only collection, so ExamsWrapper always
        /// has a collection and the Exams getter does not read a null wrapper.
        /// </summary>
        public DicomExamsPanelViewModel(ArchiveProviderBase provider, ReadOnlyObservableCollection<ExamInfo> sourceExams = null)
        {
            Provider = provider;

            if(sourceExams == null)
            {
                sourceExams = Utility.AsReadOnly(new ObservableCollection<ExamInfo>());
            }

            ExamsWrapper = new ExamsWrapper(sourceExams);
            SelectedExamInfos = new ObservableCollection<ExamInfo>();

            // A ViewModeImage belongs to a ClipImage when its Image compares equal with ==, which
            // is the same test CreateImage's result satisfies because it wraps the clip image it
            // was given.
            Func<ClipImage, ViewModeImage, bool> lnkFunc = 
                (clipImage, viewModeImage) => clipImage == viewModeImage.Image;
            SelectedClipImages = new FlattenedObservableCollection<ViewModeImage, ClipImage, ScanInfo>(
                scan => scan.ClipboardImages, CreateImage, lnkFunc);
        }

        /// <summary>
        /// Report-document and OB-graph images get no view item, and null is returned for them;
        /// every other image type is wrapped in a new ViewModeImage.
        /// </summary>
        private ViewModeImage CreateImage(ClipImage clipImage)
        {
            if (clipImage.ImageType != ReportDocumentImageType.Instance.Id &&
                clipImage.ImageType != ObGraphImageType.Instance.Id)
            {
                var viewModeImage = new ViewModeImage(clipImage);
                return viewModeImage;
            }

            return null;
        }

        /// <summary>
        /// The change handler ignores both arguments, so passing nulls just re-applies the
        /// selection and area marks to the freshly loaded images.
        /// </summary>
        public void ClipImagesReloaded()
        {
            OnScanImageImageAreaContentChanged(null, null);
        }

        #endregion Private Methods

        #region hook the scanimage replay visual data

        /// <summary>
        /// The handler is attached only while active and detached on deactivation, so an inactive
        /// panel does not track replay changes. The immediate call after attaching catches up on
        /// any changes made while it was detached.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            //add the handler when page is active.
            IScanImage scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            if (IsActive)
            {
                scanImage.ImageAreaContentChanged += OnScanImageImageAreaContentChanged;
                OnScanImageImageAreaContentChanged(null, null);
            }
            else
            {
                //remove
                scanImage.ImageAreaContentChanged -= OnScanImageImageAreaContentChanged;
            }
        }
                
        /// <summary>
        /// Only replay visuals with a non-empty ClipImageId count, and the one with the greatest
        /// ImageFirstRunTimestamp is the latest. Exactly the image whose ImageId equals that
        /// visual's id is selected; with no such visual, all are deselected. In any display format
        /// other than Single, each image also collects the AreaIndicator of every visual showing
        /// it. Example: visuals in areas 1 and 3 both replay image A, so A gets both areas and is
        /// selected if one of them ran last.
        /// </summary>
        private void OnScanImageImageAreaContentChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            var areaFalgs = new List<ReferenceAreaEnum>();
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var replyVisuals = scanImage.CurrentVisuals.Values.OfType<IReplayVisual>()
                .Where(visual => !string.IsNullOrEmpty(visual.ClipImageId)).ToList();
            var latestVisual = replyVisuals.MaxItems(visual => visual.ImageFirstRunTimestamp).FirstOrDefault();
            foreach (var image in SelectedClipImages)
            {
                if (latestVisual == null)
                {
                    image.IsSelected = false;
                }
                else
                {
                    image.IsSelected = latestVisual.ClipImageId == image.ImageId;
                }

                // The list is reused across images, so it is cleared here to keep one image's
                // areas from leaking into the next. In Single format it stays empty.
                areaFalgs.Clear();
                if (scanImage.DisplayFormat != MultiDisplayFormatEnum.Single)
                {
                    var visuals = replyVisuals.FindAll(visual => visual.ClipImageId == image.ImageId);
                    foreach (var visual in visuals)
                    {
                        // A matched visual is removed so a later image with the same ImageId does
                        // not collect the same area again.
                        replyVisuals.Remove(visual);
                        areaFalgs.Add(visual.AreaIndicator);
                    }
                }

                image.UpdatePositionIndicate(areaFalgs);
            }
        }
        #endregion

        #region implement the IArchiveViewModel interface

        public void SelectAll()
        {
        }

        public void UnSelect()
        {
        }

        /// <summary>
        /// A null source clears the current exam. Otherwise the exam with the latest ExamDate is
        /// selected, which is null when the collection is empty.
        /// </summary>
        public void SetSourceExams(ReadOnlyObservableCollection<ExamInfo> sourceExams)
        {
            ExamsWrapper.Exams = sourceExams;
            RaisePropertyChanged(() => Exams);

            if (sourceExams != null)
                SelectedExamInfo = sourceExams.MaxItems(exam => exam.ExamDate).FirstOrDefault();
            else
                SelectedExamInfo = null;

            RaisePropertyChanged(() => Exams);
        }

        /// <summary>
        /// The remaining exams are copied into a new collection before it replaces the old one, so
        /// the lazy Where filter is evaluated against the previous list. After the deleted exam is
        /// dropped, the newest remaining exam is selected, or none if the list is now empty.
        /// </summary>
        public void UpdateExamsSelection(string deletedExamId, PatientInfo patient)
        {
            var exams = ExamsWrapper.Exams.Where(x => x.ExamId != deletedExamId);
            var collection = new ObservableCollection<ExamInfo>();
            var examInfos = exams as ExamInfo[] ?? exams.ToArray();
            foreach (var examInfo in examInfos)
            {
                collection.Add(examInfo);
            }

            ExamsWrapper.Exams = Utility.AsReadOnly(collection);
            RaisePropertyChanged(() => Exams);

            if (!collection.Any())
            {
                SelectedExamInfo = null;
                return;
            }

            SelectedExamInfo = ExamsWrapper.Exams.MaxItems(exam => exam.ExamDate).FirstOrDefault();
        }

             
        public ArchiveProviderBase Provider { get; private set; }
               
        public ObservableCollection<ExamInfo> SelectedExamInfos { get; private set; }

        #endregion
    }
}
