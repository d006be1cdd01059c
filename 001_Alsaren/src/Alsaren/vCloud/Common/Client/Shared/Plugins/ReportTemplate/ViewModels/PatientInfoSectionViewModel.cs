/*
 * Edits the patient information section of a report template: which patient fields to print, in
 * how many columns and under what heading. It starts with twelve built-in fields and lets users
 * add named custom ones. The PropertyChanged event of each item in the list is hooked, so ticking
 * a field calls UpdateReportTemplateInfo, as does changing the column count. Update reads a stored
 * PatientInfoSection back into the items and settings, and UpdateTemplateInfo writes them out as a
 * fresh list of selected PatientInfo entries, or removes the section when it is disabled. Dispose
 * unhooks the item handlers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    /// <summary>
    /// PatientInfoSection
    /// </summary>
    internal class PatientInfoSectionViewModel : SectionViewModelBase
    {
        #region Membership

        /// <summary>
        /// Backing field for the column count, written directly in the constructor and in the
        /// disabled branch of Update so that the setter's side effects are skipped.
        /// </summary>
        private int _selectedDisplayColumn;

        #endregion

        #region Public Properties

        /// <summary>
        /// holds the patient information
        /// </summary>
        public ObservableCollection<PatientInfoItemViewModel> PatientInfos { get; private set; }

        /// <summary>
        /// The column counts offered, 1 through 4.
        /// </summary>
        public IEnumerable<int> DisplayColumns { get; }

        public int SelectedDisplayColumn
        {
            get { return _selectedDisplayColumn; }
            set
            {
                if (_selectedDisplayColumn != value)
                {
                    _selectedDisplayColumn = value;
                    OnPropertyChanged(() => SelectedDisplayColumn);
                    UpdateReportTemplateInfo();
                }
            }
        }

        public ButtonCommand AddNewPatientInfoCommand { get; }

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// constructor
        /// </summary>
        public PatientInfoSectionViewModel(ReportTemplateInfo reportTemplateInfo)
            : base("PatientInformation", 1, reportTemplateInfo, ReportSectionType.PatientInfo)
        {
            DisplayColumns = new List<int>() { 1, 2, 3, 4 };
            // Set through the field rather than the property, so no notification or
            // UpdateReportTemplateInfo call happens before the items exist.
            _selectedDisplayColumn = 2;

            CreateDefaultPatientInfos();
            AddNewPatientInfoCommand = new ButtonCommand(AddNewPatientInfo, "Added");
            // Called directly once everything is built, so the template gains or loses its
            // PatientInfo section according to the IsEnabled value that the base sets up.
            UpdateTemplateInfo();
        }

        #endregion

        #region Private Methods

        private void CreateDefaultPatientInfos()
        {
            PatientInfos = new ObservableCollection<PatientInfoItemViewModel>
            {
                new PatientInfoItemViewModel("NameWithoutColon", PatientInfoType.Name),
                new PatientInfoItemViewModel("PatientIdHeader", PatientInfoType.Id),
                new PatientInfoItemViewModel("AgeWithoutColon", PatientInfoType.Age),
                new PatientInfoItemViewModel("GenderWithoutColon", PatientInfoType.Gender),
                new PatientInfoItemViewModel("NationWithoutColon", PatientInfoType.Nation),
                new PatientInfoItemViewModel("ExamDateWithoutColon", PatientInfoType.ExamDate),
                new PatientInfoItemViewModel("LMPWithoutColon", PatientInfoType.LMP),
                new PatientInfoItemViewModel("GAWithoutColon", PatientInfoType.GA),
                new PatientInfoItemViewModel("EDDWithoutColon", PatientInfoType.EDD),

                new PatientInfoItemViewModel("PerformingPhysicianWithoutColon", PatientInfoType.PerfPhysician),
                new PatientInfoItemViewModel("ReferringPhysicianWithourtColon", PatientInfoType.RefPhysician),
                new PatientInfoItemViewModel("OperatorWithoutColon", PatientInfoType.Operator)
            };

            foreach (var item in PatientInfos)
            {
                // Each built-in item is hooked, so checking or unchecking any of them rewrites the
                // template.
                item.PropertyChanged += OnPatientInfoItemPropertyChanged;
            }
        }

        private void AddNewPatientInfo(object name)
        {
            // A null argument, or one whose text is empty, adds nothing; names are not checked for
            // duplicates, so the same custom field can be added twice.
            if (!string.IsNullOrEmpty(name?.ToString()))
            {
                var item = new PatientInfoItemViewModel(name.ToString(), PatientInfoType.UserDefined);
                item.PropertyChanged += OnPatientInfoItemPropertyChanged;
                // A new custom field starts unselected, so it is not written to the template until
                // it is checked.
                PatientInfos.Add(item);
            }
        }

        #endregion

        #region Implement ReportSectionViewModelBase

        /// <summary>
        /// Update the UI according to Report Template info.
        /// </summary>
        /// <param name="reportTemplateInfo"></param>
        public override void Update(ReportTemplateInfo reportTemplateInfo)
        {
            // The flag stays set through all of the property assignments below and is cleared only
            // at the end.
            IsReportTemplateInfoUpdated = true;
            ReportTemplateInfo = reportTemplateInfo;

            var section = ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.PatientInfo);
            if (section is PatientInfoSection patientInfoSection)
            {
                Index = patientInfoSection.Index;
                // A stored PatientInfoSection means the section is on, and the other settings are
                // copied from it.
                IsEnabled = true;

                SelectedDisplayColumn = patientInfoSection.DisplayColumns;

                // An empty stored name means the heading was hidden, so the default name comes
                // back with IsShowName off.
                if (string.IsNullOrEmpty(patientInfoSection.Name))
                {
                    Name = DefaultName;
                    IsShowName = false;
                }
                else
                {
                    Name = patientInfoSection.Name;
                    IsShowName = true;
                }

                // Built-in fields match by type; custom fields match by type and name and are
                // re-created as items when missing.
                patientInfoSection.PatientInfos.ForEach(i =>
                {
                    // A stored Age entry matches the Age item whatever its name. A stored
                    // UserDefined entry named "Room" matches only a custom item named "Room"; if
                    // there is none, one is created, hooked and selected.
                    var item = PatientInfos.FirstOrDefault(f=>f.PatientInfoType == i.PatientInfoType && (i.PatientInfoType != PatientInfoType.UserDefined || f.Name == i.Name));
                    if (item == null && i.PatientInfoType == PatientInfoType.UserDefined)
                    {
                        item = new PatientInfoItemViewModel(i.Name, PatientInfoType.UserDefined);
                        item.PropertyChanged += OnPatientInfoItemPropertyChanged;
                        PatientInfos.Add(item);
                    }
                    if (item != null)
                    {
                        item.IsSelected = true;
                    }
                });

                // Items absent from the stored section (custom fields also compared by name) are
                // cleared, so the checks mirror the template.
                foreach (var item in PatientInfos.Where(i => patientInfoSection.PatientInfos.All(p => p.PatientInfoType != i.PatientInfoType || (i.PatientInfoType == PatientInfoType.UserDefined && p.Name != i.Name))))
                {
                    item.IsSelected = false;
                }
            }
            else
            {
                // With no stored section, the section is switched off, its defaults are restored
                // and the custom fields are dropped.
                IsEnabled = false;
                IsShowName = true;
                // Written through the field again, so the reset raises no notification.
                _selectedDisplayColumn = 2;

                // ToList takes a snapshot first, because removing from PatientInfos while
                // enumerating it directly would throw.
                PatientInfos.Where(f => f.PatientInfoType == PatientInfoType.UserDefined).ToList().ForEach(p =>
                {
                    // Unhooked before removal, so dropped items no longer reach this view model.
                    p.PropertyChanged -= OnPatientInfoItemPropertyChanged;
                    PatientInfos.Remove(p);
                });

                foreach (var item in PatientInfos)
                {
                    item.IsSelected = false;
                }
            }

            IsReportTemplateInfoUpdated = false;
        }

        /// <summary>
        /// Any property change on any item, not only IsSelected, triggers a template rewrite.
        /// </summary>
        private void OnPatientInfoItemPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateReportTemplateInfo();
        }

        protected override void UpdateTemplateInfo()
        {
            if (IsEnabled)
            {
                // Reuses the first PatientInfo-type section if it is a PatientInfoSection;
                // otherwise it adds a new one without setting its Index.
                if (!(ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.PatientInfo) is PatientInfoSection section))
                {
                    section = new PatientInfoSection();
                    ReportTemplateInfo.Sections.Add(section);
                }

                section.DisplayColumns = SelectedDisplayColumn;
                section.Name = Name;
                // A hidden heading is stored as null, which is the case Update reads back as the
                // default name.
                if (!IsShowName) section.Name = null;

                // The list is rebuilt from scratch on every call, in item order, with new
                // PatientInfo objects that hold only the type and the name.
                section.PatientInfos = PatientInfos.Where(i => i.IsSelected).Select(f => new PatientInfo
                {
                    PatientInfoType = f.PatientInfoType,
                    Name = f.Name
                }).ToList();

                return;
            }

            // When disabled, every PatientInfo-type section is removed.
            ReportTemplateInfo.Sections.RemoveAll(t => t.SectionType == ReportSectionType.PatientInfo);
        }

        public override void Dispose()
        {
            // Also covers custom items added later, because they live in the same collection.
            foreach (var item in PatientInfos)
            {
                item.PropertyChanged -= OnPatientInfoItemPropertyChanged;
            }
        }

        #endregion
    }
}
