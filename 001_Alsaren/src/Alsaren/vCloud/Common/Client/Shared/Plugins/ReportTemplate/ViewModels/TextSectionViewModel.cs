/*
 * Writes a text section's state into the shared ReportTemplateInfo. While enabled, it finds or
 * creates the Text section that matches its type and index and stores its name; while disabled, it
 * removes every section of its type.
 */
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    internal class TextSectionViewModel : SectionViewModelBase
    {
        public string Content { get; set; }

        public string TextSectionNotes { get; } 

        public TextSectionViewModel(ReportTemplateInfo reportTemplateInfo, string name, int index, string sectionNotes, ReportSectionType reportSectionType)
            : base(name, index, reportTemplateInfo, reportSectionType)
        {
            TextSectionNotes = sectionNotes;
            // Called directly, so a section that is enabled at construction is added to the
            // template at once, without raising ReportTemplateInfoUpdated.
            UpdateTemplateInfo();
        }

        protected override void UpdateTemplateInfo()
        {
            if (IsEnabled)
            {
                var currentSection = ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == SectionType && s.Index == Index);
                if (currentSection == null)
                {
                    currentSection = new ReportSection
                    {
                        DisplayType = DisplayType.Text,
                        Index = Index,
                        Name = Name,
                        SectionType = SectionType
                    };

                    ReportTemplateInfo.Sections.Add(currentSection);
                }

                currentSection.Name = Name;
                // A hidden name is stored as null, which Update later reads back as IsShowName
                // false with DefaultName.
                if (!IsShowName)
                {
                    currentSection.Name = null;
                }
            }
            else
            {
                ReportTemplateInfo.Sections.RemoveAll(t => t.SectionType == SectionType);
            }
        }
    }
}
