/*
 * Builds the data a report preview binds to: logo, patient info rows, description and summary
 * text, lists of report, OB graph and worksheet images, and a digital signature. One Initialize
 * overload uses only a template and fills in placeholder images and translated sample text. The
 * other copies live values from a report editor page view model and handles patient info
 * differently for mobile and other logins. Logo and signature are loaded only for PC logins,
 * through the report template manager. Remote images picked in the editor are kept as exam data,
 * and ProcessSelectedRemoteImages can later swap their preview buffers for full images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using ReportTitleInfo = Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections.ReportTitleInfo;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    using ImageInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ImageInfo;

    /// <summary>
    /// Report view model.
    /// </summary>
    public class ReportViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Report template info.
        /// </summary>
        private ReportTemplateInfo _reportTemplateInfo;

        /// <summary>
        /// Report editor page view model.
        /// </summary>
        private ReportEditorPageViewModel _reportEditorPageViewModel;

        /// <summary>
        /// Resolved once in the constructor and used by the logo and digital signature lookups.
        /// </summary>
        private readonly IReportTemplateManager _reportTemplateManager;

        private readonly IPlatformManager _platformManager;

        /// <summary>
        /// Set by the editor-based Initialize before GetImageSectionData runs. When true, remote
        /// selections are downloaded as soon as they are collected.
        /// </summary>
        private bool _downloadRemoteImages;

        #endregion

        #region Properties

        /// <summary>
        /// Stays null unless the login is from a PC and the template's title section has a logo
        /// entry.
        /// </summary>
        public ImageInfo LogoImageSource { get; private set; }

        public List<IPatientInfoViewModel> PatientInfoData { get; private set; }

        public string IllnessDescription { get; private set; }

        public string Summary { get; private set; }

        public string Title { get; set; }

        public ImageInfo DigitalSignatueSource { get; private set; }

        /// <summary>
        /// Holds local images first, then remote ones. Remote entries use the exam data Id as Name,
        /// and ProcessSelectedRemoteImages matches on that Name.
        /// </summary>
        public List<ImageInfo> ImageSectionData { get; private set; }

        public List<ImageInfo> OBGraphSectionData { get; private set; }

        public List<ImageInfo> WorksheetSectionData { get; private set; }

        /// <summary>
        /// Replaced by GetImageSectionData with the selected remote exam data, and read by
        /// ProcessSelectedRemoteImages.
        /// </summary>
        public List<ExamDataViewModel> SelectedExamDatas { get; private set; }

        /// <summary>
        /// Set only on the non-mobile path when the editor has an ExamDate entry. Otherwise it
        /// keeps default(DateTime).
        /// </summary>
        public DateTime ExamDateTime { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportViewModel"/> class.
        /// </summary>
        public ReportViewModel()
        {
            // Created here so the list is never null before an editor-based Initialize replaces
            // it.
            SelectedExamDatas = new List<ExamDataViewModel>();
            // Both managers are fetched from the AppManager singleton once per instance and reused
            // by every load.
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _reportTemplateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Template-only preview with no editor attached. Patient rows get names but no values, and
        /// each image list holds one empty ImageInfo so its section has something to draw.
        /// </summary>
        public void Initialize(ReportTemplateInfo reportTemplateInfo)
        {
            _reportTemplateInfo = reportTemplateInfo;

            // Depends only on _reportTemplateInfo, which has to be assigned first.
            GetLogoImageSource();

            PatientInfoData = new List<IPatientInfoViewModel>();
            // Only the first PatientInfo section counts. If there is none, PatientInfoData stays
            // empty.
            if (reportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.PatientInfo) is PatientInfoSection patientInfoSection)
            {
                patientInfoSection.PatientInfos.ForEach(i => { PatientInfoData.Add((new PatientInfoViewModel<string>(i.Name))); });
            }
            ImageSectionData = new List<ImageInfo>() { (new ImageInfo() { }) };
            WorksheetSectionData = new List<ImageInfo>() { (new ImageInfo() { }) };
            OBGraphSectionData = new List<ImageInfo>() { (new ImageInfo() { }) };
            IllnessDescription = TranslateHelper.Translate("DescriptionSectionContentExample");
            Summary = TranslateHelper.Translate("SummarySectionContentExample");
            GetDigitalSignatureImageSource();
        }

        /// <summary>
        /// Initializes the specified report template info.
        /// </summary>
        /// <param name="reportTemplateInfo">The report template info.</param>
        /// <param name="reportEditorPageViewModel">The report editor page view model.</param>
        /// <param name="useRemoteImages">if set to <c>true</c> [use remote images].</param>
        public void Initialize(ReportTemplateInfo reportTemplateInfo, ReportEditorPageViewModel reportEditorPageViewModel, bool useRemoteImages = false)
        {
            // Must be assigned before GetImageSectionData below reads it.
            _downloadRemoteImages = useRemoteImages;
            _reportTemplateInfo = reportTemplateInfo;
            // Every later step dereferences this editor, so it must not be null.
            _reportEditorPageViewModel = reportEditorPageViewModel;

            GetLogoImageSource();

            InitializePatientInfoData();

            // The text is copied once. Later edits in the editor show up only after Initialize is
            // called again.
            IllnessDescription = _reportEditorPageViewModel.DescriptionSection.Text;

            Summary = _reportEditorPageViewModel.SummarySection.Text;

            GetImageSectionData();

            GetOBGraphData();

            GetWorksheetData();

            GetDigitalSignatureImageSource();
        }

        /// <summary>
        /// Chooses patient rows by login source. Mobile logins take the editor's rows as they are,
        /// while other logins let the template decide which rows appear and in what order.
        /// </summary>
        private void InitializePatientInfoData()
        {
            if (_platformManager.LoginSource == LoginSource.MobileDevice)
            {
                // ToList copies the list but not the view models. Renaming the gender entry below
                // therefore also renames the editor's own object, and this path never sets
                // ExamDateTime.
                PatientInfoData = _reportEditorPageViewModel.PatientInfoSection.PatientInfos.ToList();

                // 替换掉性别多语言中的后缀
                var gender = PatientInfoData.FirstOrDefault(d => d.PatientInfoType == PatientInfoType.Gender) as GenderPatientInfoViewModel;
                if (gender != null)
                {
                    gender.Name = "Gender";
                }
            }
            else
            {
                // Each template entry is matched to the first editor entry with the same
                // PatientInfoType.
                PatientInfoData = new List<IPatientInfoViewModel>();
                if (_reportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.PatientInfo) is PatientInfoSection patientInfoSection)
                {
                    patientInfoSection.PatientInfos.ForEach(i =>
                    {
                        var info = _reportEditorPageViewModel.PatientInfoSection.PatientInfos.FirstOrDefault(f => i.PatientInfoType == f.PatientInfoType);
                        if (info != null)
                        {
                            // Gender gets a new string view model whose value is the translation
                            // of the editor value's ToString text. This way the editor's gender
                            // object is not renamed.
                            if (info.PatientInfoType == PatientInfoType.Gender)
                            {
                                info = new PatientInfoViewModel<string>("Gender")
                                {
                                    Value = TranslateHelper.Translate(info.GetValue().ToString())
                                };
                            }
                            // For every other matched type, the editor's own instance takes the
                            // template's display name.
                            info.Name = i.Name;
                            PatientInfoData.Add(info);
                        }
                        else
                        {
                            // A template entry with no type match but with this name is filled
                            // from the editor's GA entry, which is renamed. If the editor has no
                            // GA entry, the row is dropped.
                            if (i.Name == "GestationalWeeksWithoutColon")
                            {
                                var GA = _reportEditorPageViewModel.PatientInfoSection.PatientInfos.FirstOrDefault(f => f.PatientInfoType == PatientInfoType.GA);
                                if (GA != null)
                                {
                                    GA.Name = "GestationalWeeksWithoutColon";
                                    PatientInfoData.Add(GA);
                                }

                            }
                            else
                            {
                                // Any other unmatched template entry becomes a row with the
                                // template's name and type but no value.
                                PatientInfoData.Add((new PatientInfoViewModel<string>(i.Name){ PatientInfoType = i.PatientInfoType }));
                            }
                        }
                    });
                    // Looked up whether or not the template lists an exam date. Unboxing with
                    // (DateTime) throws InvalidCastException unless GetValue returns a boxed
                    // DateTime.
                    var examDate = _reportEditorPageViewModel.PatientInfoSection.PatientInfos.FirstOrDefault(f => f.PatientInfoType == PatientInfoType.ExamDate);
                    if (examDate != null)
                    {
                        ExamDateTime = (DateTime)examDate.GetValue();
                    }
                        
                }   
            }
        }

        /// <summary>
        /// Processes the selected remote images.
        /// </summary>
        public void ProcessSelectedRemoteImages()
        {
            // Fetches images for every selected exam data. Each returned buffer goes to the first
            // ImageSectionData entry whose Name equals the image's Name, and images with no match
            // are ignored.
            foreach (var remoteImage in LocalImageCreator.Instance.GetRemoteImages(SelectedExamDatas.Select(d => d.GetExamData())))
            {
                var image = ImageSectionData.FirstOrDefault(i => i.Name == remoteImage.Name);
                if (image != null)
                {
                    image.ImageBuffer = remoteImage.ImageBuffer;
                }
            }
        }

        private void GetOBGraphData()
        {
            // Rebuilt on each call. If the editor has no OB graph tab, the list stays empty, with
            // no placeholder as in the template-only Initialize.
            OBGraphSectionData = new List<ImageInfo>();
            if (_reportEditorPageViewModel.ImagesSection.TabItems.FirstOrDefault(t => t is OBGraphTabItemViewModel) is OBGraphTabItemViewModel obgraphTabItemViewModel)
            {
                // This user's selected images come first, then images other users selected.
                // Duplicates are not removed.
                OBGraphSectionData.AddRange(obgraphTabItemViewModel.Images.Where(i => i.IsSelected).Select(i => new ImageInfo()
                {
                    ImageBuffer = new ByteBuffer(i.ImageBytes),
                    Name = i.Name,
                    Type = ImageType.Ob
                }));
                OBGraphSectionData.AddRange(obgraphTabItemViewModel.OtherUserSelectedImages.Select(i => new ImageInfo()
                {
                    ImageBuffer = new ByteBuffer(i.ImageBytes),
                    Name = i.Name,
                    Type = ImageType.Ob
                }));
            }
        }

        /// <summary>
        /// Same shape as GetOBGraphData, but it reads the worksheet tab and tags entries as
        /// WorkSheet.
        /// </summary>
        private void GetWorksheetData()
        {
            WorksheetSectionData = new List<ImageInfo>();
            if (_reportEditorPageViewModel.ImagesSection.TabItems.FirstOrDefault(t => t is WorksheetTabItemViewModel) is WorksheetTabItemViewModel worksheetTabItemViewModel)
            {
                WorksheetSectionData.AddRange(worksheetTabItemViewModel.Images.Where(i => i.IsSelected).Select(i => new ImageInfo()
                {
                    ImageBuffer = new ByteBuffer(i.ImageBytes),
                    Name = i.Name,
                    Type = ImageType.WorkSheet
                }));
                WorksheetSectionData.AddRange(worksheetTabItemViewModel.OtherUserSelectedImages.Select(i => new ImageInfo()
                {
                    ImageBuffer = new ByteBuffer(i.ImageBytes),
                    Name = i.Name,
                    Type = ImageType.WorkSheet
                }));
            }
        }

        private void GetImageSectionData()
        {
            // Filled from the local image tab, then the remote image tab. Either tab may be
            // missing.
            ImageSectionData = new List<ImageInfo>();
            var tabs = _reportEditorPageViewModel.ImagesSection.TabItems;
            if (tabs.FirstOrDefault(t => t is LocalImageTabItemViewModel) is LocalImageTabItemViewModel localImageTabItemViewModel)
            {
                ImageSectionData.AddRange(localImageTabItemViewModel.Images.Where(i => i.IsSelected).Select(i => new ImageInfo()
                {
                    ImageBuffer = new ByteBuffer(i.ImageBytes),
                    Name = i.Name,
                    Type = ImageType.Local
                }));
                ImageSectionData.AddRange(localImageTabItemViewModel.OtherUserSelectedImages.Select(i => new ImageInfo()
                {
                    ImageBuffer = new ByteBuffer(i.ImageBytes),
                    Name = i.Name,
                    Type = ImageType.Local
                }));
            }
            if (tabs.FirstOrDefault(t => t is RemoteImageTabItemViewModel) is RemoteImageTabItemViewModel remoteImageTabItemViewModel)
            {
                // A deferred query. It is enumerated once for the ImageInfo entries and again by
                // ToList, so IsSelected is read twice.
                var examDatas = remoteImageTabItemViewModel.Groups.SelectMany(g => g.ExamDatas).Where(d => d.IsSelected);
                ImageSectionData.AddRange(examDatas.Select(i => new ImageInfo()
                {
                    ImageBuffer = (i.PreviewImageBytes == null? null:new ByteBuffer(i.PreviewImageBytes)),
                    Name = i.Id,
                    Type = ImageType.Remote,
                    ExamDataId = i.Id
                }));
                // Replaced only when a remote tab exists. Otherwise the previous selection is
                // kept.
                SelectedExamDatas = examDatas.ToList();
                if(_downloadRemoteImages)
                    ProcessSelectedRemoteImages();
            }
        }



        /// <summary>
        /// Gets the logo image source.
        /// </summary>
        private void GetLogoImageSource()
        {
            // For other logins LogoImageSource is left unchanged.
            if (_platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                if (_reportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.ReportTitle) is ReportTitleSection reportTitleSection
                    && reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.Logo) is ReportTitleInfo reportTitleInfo)
                {
                    // The title's Value is first tried as a logo id. If the manager returns null,
                    // it is treated as a file path, and File.ReadAllBytes throws if that file
                    // cannot be read.
                    var image = _reportTemplateManager.GetLogoImage(reportTitleInfo.Value);
                    LogoImageSource = image == null ? new ImageInfo() { ImageBuffer = new ByteBuffer(File.ReadAllBytes(reportTitleInfo.Value)) } : new ImageInfo() { ImageBuffer = new ByteBuffer(image.ImageBytes), Name = image.Id };
                }
            }
        }

        /// <summary>
        /// Gets the digital signature image source.
        /// </summary>
        private void GetDigitalSignatureImageSource()
        {
            if (_platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                // Null when there is no DigitalSignature section or it has no id. A null image
                // from the manager is also skipped without error.
                var id = (_reportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.DigitalSignature) as DigitalSignatureSection)?.DigitalSignatue;
                if (id != null)
                {
                    var image = _reportTemplateManager.GetDigitalSignature(id);
                    if (image != null)
                    {
                        DigitalSignatueSource = new ImageInfo() { ImageBuffer = new ByteBuffer(image.ImageBytes), Name = id, Type = ImageType.DigitalSignature };
                    }
                }
            }
        }

        public override void Dispose()
        {
            // Disposes the editor's image tabs, which leaves them unusable for the editor
            // afterwards. After a template-only Initialize there is no editor, so nothing is
            // disposed.
            var tabs = _reportEditorPageViewModel?.ImagesSection.TabItems;
            if (tabs != null)
            {
                foreach (var tab in tabs)
                {
                    tab.Dispose();
                }
            }
        }
        #endregion
    }
}
