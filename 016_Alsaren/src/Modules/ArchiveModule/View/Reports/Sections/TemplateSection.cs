/*
 * Provides the report-template section: an abstract base that tracks a print copy count and turns
 * visibility changes into an event, plus a default implementation. The default loads report
 * templates from .xaml files in a configured folder and picks a default from a saved system
 * setting. It exposes the chosen template's layout options for binding. Each layout property reads
 * and writes the selected template when one exists and falls back to a local field when none does.
 * Reset restores one copy and the default template, and GetPrintConfiguration turns the copy count
 * into a print configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule.View.Reports.Templates;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.View.WorkSheets;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.SystemServices;
using System.Linq;
using Alsaren.Models.Base.Parameters;
namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
    public abstract class TemplateSection : ReportSectionBase
    {
        public event EventHandler IsVisibleChanged;
        public string SectionName { get; protected set; }
        protected TemplateSection()
            : base("ReportTemplate")
        {
            // Starts at one copy; Reset restores the same value.
            Copies = 1;
        }
        public override bool IsWorking
        {
            get { return true; }
        }
        public int Copies { get; set; }
        protected virtual void RaiseIsVisibleChanged()
        {
            // Copying the handler to a local before the null check prevents a subscriber removed
            // between the check and the call from causing a null invocation.
            var handler = IsVisibleChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Forwards the base visibility notification to IsVisibleChanged subscribers after the base
        /// handling has run.
        /// </summary>
        protected override void OnIsVisibleChanged()
        {
            base.OnIsVisibleChanged();
            RaiseIsVisibleChanged();
        }
        public abstract PrintConfiguration GetPrintConfiguration(string printerName);
        public virtual void Reset()
        {
            Copies = 1;
        }
    }
    public class DefaultTemplateSection : TemplateSection
    {
        /// <summary>
        /// Key of the system setting whose string value holds the saved report configuration.
        /// </summary>
        public const string ReportConfigKey = "ReportConfig";
        private bool _isBlackBackground;
        private ReportImageSizeEnum _imageSize;
        private int _columnCount;
        private readonly string _rootPath;
        private ReportTemplate _selectedTemplate;
        private readonly NamedList<ReportTemplate> _templates;
        public ReportTemplate SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                // Only a different reference that is either null or already in the loaded
                // templates is accepted; anything else is silently ignored. Every layout property
                // derives from the selected template, so each one is re-notified.
                if (!ReferenceEquals(_selectedTemplate, value) && (_templates.Contains(value) || value == null))
                {
                    _selectedTemplate = value;
                    RaisePropertyChanged(() => SelectedTemplate);
                    RaisePropertyChanged(() => IsBlackBackgroundVisible);
                    RaisePropertyChanged(() => IsBlackBackground);
                    RaisePropertyChanged(() => ImageSize);
                    RaisePropertyChanged(() => IsImageSizeVisible);
                    RaisePropertyChanged(() => IsColumnCountSelectable);
                    RaisePropertyChanged(() => ColumnCounts);
                    RaisePropertyChanged(() => ColumnCount);
                }
            }
        }
        public INamedList<ReportTemplate> Templates { get { return _templates; } }


        private readonly NotificationList<ReportImageSizeEnum> _imageSizeList;
        private readonly ReportTemplate _defaltReportTemplate;
        public IReadableList<int> ColumnCounts
        {
            get
            {
                // Without a template, a new list containing only 1 is built on every read.
                return (SelectedTemplate == null) ? new NotificationList<int>() { 1 } : SelectedTemplate.ColumnCounts;
            }
        }
        public IReadableList<ReportImageSizeEnum> ImageSizeList
        {
            get { return _imageSizeList; }
        }
        public ReportImageSizeEnum ImageSize
        {
            get
            {
                // The layout getters and setters below redirect to the selected template and use
                // the local fields only while no template is selected.
                return (SelectedTemplate != null) ? SelectedTemplate.ImageSize : _imageSize;
            }
            set
            {
                if (SelectedTemplate != null)
                {
                    SelectedTemplate.ImageSize = value;
                }
                else
                {
                    _imageSize = value;
                }
                RaisePropertyChanged(() => ImageSize);
            }
        }
        public int ColumnCount
        {
            get
            {
                return (SelectedTemplate != null) ? SelectedTemplate.ColumnCount : _columnCount;
            }
            set
            {
                if (SelectedTemplate != null)
                {
                    SelectedTemplate.ColumnCount = value;
                }
                else
                {
                    _columnCount = value;
                }
                RaisePropertyChanged(() => IsImageSizeVisible);
            }
        }
        public bool IsBlackBackground
        {
            get { return SelectedTemplate != null ? SelectedTemplate.IsBlackBackground : _isBlackBackground; }
            set
            {
                if (SelectedTemplate != null)
                {
                    SelectedTemplate.IsBlackBackground = value;
                }
                else
                {
                    _isBlackBackground = value;
                }
                RaisePropertyChanged(() => IsBlackBackground);
            }
        }
        public bool IsColumnCountSelectable
        {
            get
            {
                return SelectedTemplate != null && SelectedTemplate.IsColumnCountSelectable;
            }
        }
        public bool IsBlackBackgroundVisible
        {
            get { return SelectedTemplate != null && SelectedTemplate.IsBlackBackgroundVisible; }
        }
        public bool IsImageSizeVisible
        {
            get { return SelectedTemplate != null && SelectedTemplate.IsImageSizeVisible; }
        }
        public DefaultTemplateSection()
        {
            SectionName = "Default";
            // The template folder is read from the "PathManager" resource, falling back to a
            // relative path, and combined with the service root path.
            _rootPath = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "ReportTemplates", "..\\etc\\ReportTemplates"));
            // Templates must be loaded before the saved setting is applied, because the default
            // template is chosen from this list.
            _templates = new NamedList<ReportTemplate>(LoadTemplates());
            ISystemSettingManager manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // If the setting service or the parameter is missing, or the parameter is not a
            // StringParameter, no default is chosen. SelectedTemplate then stays null and Reset
            // also selects null.
            if (manager != null)
            {
                StringParameter stringParameter = manager.Parameters.TryGetItem(ReportConfigKey) as StringParameter;
                if (stringParameter != null)
                {
                    ReportConfiguration reportConfig = new ReportConfiguration();
                    reportConfig.FromString(stringParameter.Value);
                    // Picks the template whose name matches the saved one, else the first loaded
                    // template, else null when the folder held none.
                    _defaltReportTemplate = _templates.FirstOrDefault(x => x.TemplateName == reportConfig.TemplateName) ?? _templates.FirstOrDefault();
                    if(_defaltReportTemplate!=null)
                    {
                        // The saved column count, background and image size are written into the
                        // default template object itself. The copy count goes to this section.
                        _defaltReportTemplate.ColumnCount = reportConfig.ColumnCount;
                        _defaltReportTemplate.IsBlackBackground = reportConfig.IsUseBlackBackground;
                        Copies = reportConfig.NumberOfCopies;
                        _defaltReportTemplate.ImageSize = reportConfig.ReportImageSize;
                    }
                    SelectedTemplate = _defaltReportTemplate;
                }
            }
            // Every value of ReportImageSizeEnum is offered, in the enum's declared order.
            _imageSizeList = new NotificationList<ReportImageSizeEnum>();
            _imageSizeList.AddRange(Enum.GetValues(typeof(ReportImageSizeEnum)).OfType<ReportImageSizeEnum>());
        }
        /// <summary>
        /// Returns an empty list when the folder does not exist.
        /// </summary>
        private IEnumerable<ReportTemplate> LoadTemplates()
        {
            List<ReportTemplate> items = new List<ReportTemplate>();
            List<ReportTemplate> targetOrderTemplates = new List<ReportTemplate>();
            if (!Directory.Exists(_rootPath))
                return items;
            var dir = new DirectoryInfo(_rootPath);
            foreach (var file in dir.GetFiles("*.xaml"))
            {
                string tName = Path.GetFileNameWithoutExtension(file.Name);
                // The template name is the file name up to its first underscore; for example,
                // "OB_Standard.xaml" yields "OB", and a name without underscores is used whole.
                string[] tNameSeq = tName.Split('_');
                string nTName = string.Empty;
                if (tNameSeq.Length > 0)
                {
                    nTName = tNameSeq[0];
                }
                ReportTemplate template = ReportTemplate.CreateTemplate(nTName, file.FullName);
                // Skips null results and any template equal to one already collected.
                if (template != null && !items.Contains(template))
                {
                    items.Add(template);
                }
            }
            // Reorders the result: the first template whose name starts with "G" comes first, then
            // the first starting with "OB" or "REPRO", then every remaining template in file
            // order.
            ReportTemplate gessTemplate = items.Find(t => t.TemplateName.StartsWith("G"));
            ReportTemplate obTemplate = items.Find(t => t.TemplateName.StartsWith("OB") || t.TemplateName.StartsWith("REPRO"));
            if (gessTemplate != null) targetOrderTemplates.Add(gessTemplate);
            if (obTemplate != null) targetOrderTemplates.Add(obTemplate);
            items.ForEach(t =>
            {
                if (!targetOrderTemplates.Contains(t)) targetOrderTemplates.Add(t);
            });

            return targetOrderTemplates;
        }
        public override PrintConfiguration GetPrintConfiguration(string printerName)
        {
            // The configuration carries only the printer name and the current copy count.
            PrintConfiguration pc = new PrintConfiguration(printerName) { NumberOfCopies = Copies };
            return pc;
        }
        public override void Reset()
        {
            base.Reset();
            // The default template object keeps any layout edits made while it was selected,
            // because the setters wrote them into it, so Reset does not undo them.
            SelectedTemplate = _defaltReportTemplate;
        }
    }
}
