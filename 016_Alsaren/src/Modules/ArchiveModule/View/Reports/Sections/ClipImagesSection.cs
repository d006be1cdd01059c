/*
 * Builds the list of clipboard images a report section offers from every scan of an exam, keeping
 * only images that pass the filter given at construction, and tracks the ticked ones in
 * SelectedImages. OnUpdate rebuilds ClipImages with running indices, and each view model gets
 * OnClipImageIsSelectedChanged as its callback. That callback adds or removes the view model from
 * SelectedImages whenever its IsSelected flag flips. The select-all command toggles between two
 * states, and it stores that state in its own Description text. The section counts as working
 * while at least one image is selected.
 */
namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Modules.ClipboardModule.Models;
    using Alsaren.Modules.ExamInfoModule;
    using Alsaren.Modules.MeasureModule.OBGraphs;
    using Alsaren.Services.SystemServices;

    public class ClipImagesSection : ReportSectionBase
    {
        private readonly Func<ClipImage, bool> _imageFilter;

        public ObservableCollection<ReportClipImageViewModel> SelectedImages { get; private set; }
        
        public ObservableCollection<ReportClipImageViewModel> ClipImages { get; private set; }

        public override bool IsWorking
        {
            get { return SelectedImages.Count > 0; }
        }

        public ButtonCommand SelectAllImageCommand { get; private set; }

        protected ClipImagesSection(string title, Func<ClipImage, bool> imageFilter)
            : base(title)
        {
            if (imageFilter == null)
                throw new ArgumentNullException("imageFilter");

            _imageFilter = imageFilter;
            SelectedImages = new ObservableCollection<ReportClipImageViewModel>();
            ClipImages = new ObservableCollection<ReportClipImageViewModel>();
            SelectAllImageCommand = new ButtonCommand("SelectAllImages", OnSelectAllImagesCommandExcute)
                {
                    Icon = IconEnum.SelectAll
                };
        }

        private void OnSelectAllImagesCommandExcute(object args)
        {
            // Description holds the toggle state: "SelectAll" means this press selects everything,
            // and the label then flips to "UnSelect" for the next press.
            var isSelectAll = SelectAllImageCommand.Description == "SelectAll";

            if (ClipImages != null && ClipImages.Count > 0)
            {
                // Only images whose flag actually changes fire the callback, and ordering by
                // timestamp makes newly selected images append to SelectedImages in capture order.
                foreach (var clipImage in ClipImages.OrderBy(vm => vm.Image.TimeStamp))
                {
                    clipImage.IsSelected = isSelectAll;
                }
            }

            SelectAllImageCommand.Description = isSelectAll ? "UnSelect" : "SelectAll";
            SelectAllImageCommand.Icon = isSelectAll ? IconEnum.DeSelectAll : IconEnum.SelectAll;
        }

        /// <summary>
        /// The plain section leaves out report-document images and OB graph images; OBGraphsSection
        /// uses the opposite filter to pick up only the OB graphs.
        /// </summary>
        public ClipImagesSection()
            : this("ImageZone", image => image.ImageType != ReportDocumentImageType.Instance.Id && image.ImageType != ObGraphImageType.Instance.Id)
        {
        }

        protected override void OnUpdate(ExamInfo examInfo)
        {
            base.OnUpdate(examInfo);
            // SelectedImages must be cleared explicitly, because clearing ClipImages does not
            // change any IsSelected flag and so fires no callback.
            ClipImages.Clear();
            SelectedImages.Clear();

            if (examInfo != null)
            {
                // The index runs across all scans and starts at 1, so two scans with 3 and 2
                // matching images give indices 1 to 5.
                var imageIndex = 1;
                foreach (var scanInfo in examInfo.ScanInfos)
                {
                    foreach (var clipImage in scanInfo.ClipboardImages.Where(_imageFilter))
                    {
                        ClipImages.Add(new ReportClipImageViewModel(clipImage, imageIndex++, OnClipImageIsSelectedChanged));
                    }
                }

                // The exact type check keeps subclasses such as OBGraphsSection out of the
                // auto-select setting and leaves their command visibility alone.
                if (this.GetType() == typeof(ClipImagesSection))
                {
                    var systemSettingMgr = ServiceManager.Instance.GetService<ISystemSettingManager>();
                    if (systemSettingMgr != null)
                    {
                        var isAutoSelectAllImages = systemSettingMgr.Parameters.TryGetItem("IsAutoSelectAllImagesInReport") as BoolParameter;
                        if (isAutoSelectAllImages != null)
                        {
                            // Presetting Description decides what the handler does: true selects
                            // every image, and false runs a deselect that changes nothing on a
                            // fresh list. In both cases the label then flips.
                            SelectAllImageCommand.Description = isAutoSelectAllImages.Value ? "SelectAll" : "UnSelect";
                            OnSelectAllImagesCommandExcute(null);
                        }
                    }

                    // The command is hidden when the exam produced no matching images.
                    SelectAllImageCommand.IsVisible = ClipImages.Count > 0;
                }
            }
        }

        private void OnClipImageIsSelectedChanged(ReportClipImageViewModel clipImage)
        {
            if (clipImage != null)
            {
                if (clipImage.IsSelected)
                {
                    // The Contains checks keep SelectedImages free of duplicates, even if the
                    // callback arrives twice for the same view model.
                    if (!SelectedImages.Contains(clipImage))
                    {
                        SelectedImages.Add(clipImage);
                    }
                }
                else
                {
                    if (SelectedImages.Contains(clipImage))
                    {
                        SelectedImages.Remove(clipImage);
                    }
                }
            }
        }
    }
}
