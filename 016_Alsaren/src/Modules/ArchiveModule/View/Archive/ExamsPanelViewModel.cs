/*
 * Holds the exam list and the selected exam for the archive's exams panel, and keeps the
 * clipboard-image items of scans in line with what the live scan image is replaying. The exams and
 * the selected exam live in an ExamsWrapper. SelectedClipImages flattens each scan's
 * ClipboardImages into ViewModeImage items, and CreateImage builds no item for report or OB graph
 * images. While the panel is active, each area-content change of the scan image, and each explicit
 * reload, marks the image of the most recently started replay visual as selected and gives every
 * image the areas where it appears. Select-all and unselect reach the view by raising ItemsAction
 * twice, first as Clear and then as the action.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    public class ExamsPanelViewModel : ActivableViewModel, IExamsViewModel
    {
        private Func<ExamInfo, bool> _filter;

        public event EventHandler FilterChanged;

        public string SourceFolder { get; set; }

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
                    if (value != null)
                    {
                        // Written only when a different, non-null exam is chosen, with the exam
                        // date in local time.
                        Logger.ForceWriteLine(string.Format("AuditTrial: Exam:{0} is selected.",
                                                            value.ExamDate.ToLocalTime()));
                    }
                    ExamsWrapper.SelectedExam = value;
                    RaisePropertyChanged(() => SelectedExamInfo);
                }

            }
        }

        public ItemSelectActionEnum ItemsAction { get; set; }

        public Func<ExamInfo, bool> Filter
        {
            get { return _filter; }
            set
            {
                // FilterChanged fires on every assignment, even when the same delegate is set
                // again.
                _filter = value;
                var handler = FilterChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public ObservableCollection<ExamInfo> SelectedExamInfos { get; private set; }
        public ArchiveProviderBase Provider { get; private set; }

        public ExamsPanelViewModel(ArchiveProviderBase provider, ReadOnlyObservableCollection<ExamInfo> sourceExams = null)
        {
            Provider = provider;
            if (sourceExams == null)
            {
                sourceExams = new ObservableCollection<ExamInfo>().AsReadOnly();

            }
            ExamsWrapper = new ExamsWrapper(sourceExams);

            SelectedExamInfos = new ObservableCollection<ExamInfo>();
            // Pairs a clip image with its wrapper item by reference identity.
            Func<ClipImage, ViewModeImage, bool> matcher = (clipImage, viewModeImage) => clipImage == viewModeImage.Image;

            SelectedClipImages = new FlattenedObservableCollection<ViewModeImage, ClipImage, ScanInfo>(
                   scan => scan.ClipboardImages,
                   CreateImage,
                   matcher);
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // The handler is attached on activation and removed on deactivation, so an inactive
            // panel does not react to scan image changes. The immediate call brings the selection
            // and indicators up to date.
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            if (IsActive)
            {
                scanImage.ImageAreaContentChanged += OnScanImageImageAreaContentChanged;
                OnScanImageImageAreaContentChanged(null, null);
            }
            else
            {
                scanImage.ImageAreaContentChanged -= OnScanImageImageAreaContentChanged;
            }
        }

        public void ClipImagesReloaded()
        {
            OnScanImageImageAreaContentChanged(null, null);
        }

        private void OnScanImageImageAreaContentChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            var indicatorList = new System.Collections.Generic.List<ReferenceAreaEnum>();
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            // Only replay visuals tied to a clip image, that is with a non-empty ClipImageId, take
            // part.
            var scanVisuals = scanImage.CurrentVisuals.Values.OfType<IReplayVisual>().Where(visual => !string.IsNullOrEmpty(visual.ClipImageId)).ToList();
            // Takes the first visual returned by MaxItems for the latest ImageFirstRunTimestamp;
            // with no such visual every image is deselected below.
            var topVisual = scanVisuals.MaxItems(visual => visual.ImageFirstRunTimestamp).FirstOrDefault();
            foreach (ViewModeImage image in SelectedClipImages)
            {
                //select the image of the most recently shown replay visual
                if (topVisual == null)
                {
                    image.IsSelected = false;
                }
                else
                {
                    image.IsSelected = topVisual.ClipImageId == image.ImageId;
                }
                // The list is reused for each image and cleared first, so each image receives only
                // its own areas.
                indicatorList.Clear();
                //no need to check visuals if no replayed visual is shown
                if (scanVisuals.Count > 0)
                {
                    var matchedVisuals = scanVisuals.FindAll(visual => visual.ClipImageId == image.ImageId);
                    foreach (var visual in matchedVisuals)
                    {
                        // Matched visuals leave the list, so later images search fewer visuals.
                        // With three visuals, two of them for the first image, the next image
                        // searches only one, and the Count check skips the search once all are
                        // assigned.
                        scanVisuals.Remove(visual);
                        indicatorList.Add(visual.AreaIndicator);
                    }
                }
                // Called even with an empty list, so an image that is no longer shown receives no
                // areas.
                image.UpdatePositionIndicate(indicatorList);
            }
        }

        private ViewModeImage CreateImage(ClipImage clipImage)
        {
            // Returns null instead of an item for report-document and OB-graph images.
            if (clipImage.ImageType == ReportDocumentImageType.Instance.Id ||
                clipImage.ImageType == ObGraphImageType.Instance.Id)
            {
                return null;
            }
            var tmp = new ViewModeImage(clipImage);
            return tmp;
        }

        public void SelectAll()
        {
            // Raising Clear before Select gives two notifications, so a listener sees the Select
            // even when the previous action was also Select.
            ItemsAction = ItemSelectActionEnum.Clear;
            RaisePropertyChanged("ItemsAction");

            ItemsAction = ItemSelectActionEnum.Select;
            RaisePropertyChanged("ItemsAction");
        }

        /// <summary>
        /// Replaces the wrapper's list and selects the newest exam by ExamDate. A null list clears
        /// the selection, and Exams is raised both before and after the selection changes.
        /// </summary>
        public void SetSourceExams(ReadOnlyObservableCollection<ExamInfo> sourceExams)
        {
            ExamsWrapper.Exams = sourceExams;
            RaisePropertyChanged(() => Exams);
            if (sourceExams != null)
            {
                SelectedExamInfo = sourceExams.MaxItems(exam=>exam.ExamDate).FirstOrDefault();
            }
            else
            {
                SelectedExamInfo = null;
            }
            RaisePropertyChanged(() => Exams);

        }

        public void UnSelect()
        {
            ItemsAction = ItemSelectActionEnum.Clear;
            RaisePropertyChanged("ItemsAction");

            ItemsAction = ItemSelectActionEnum.Unselect;
            RaisePropertyChanged("ItemsAction");
        }

        public void UpdateExamsSelection(string deletedExamId, PatientInfo patient)
        {
            // Picks the newest exam other than the deleted one. The query is materialized so that
            // Any and MaxItems do not enumerate it twice, and an empty remainder clears the
            // selection.
            var exams = ExamsWrapper.Exams.Where(x => x.ExamId != deletedExamId);
            var examInfos = exams as ExamInfo[] ?? exams.ToArray();
            if (!examInfos.Any())
            {
                SelectedExamInfo = null;
            }
            else
            {
                SelectedExamInfo = examInfos.MaxItems(exam => exam.ExamDate).FirstOrDefault();
            }
        }


    }
}
