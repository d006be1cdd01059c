/*
 * Keeps one image-type section of a report template in step with the view model. While enabled, it
 * makes sure a ReportSection of this SectionType exists and carries the name; while disabled, it
 * removes every section of that type. The constructor starts with an empty Images list and applies
 * this once straight away.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    /// <summary>
    /// ImageSection
    /// </summary>
    public class ImageSectionViewModel : SectionViewModelBase
    {
        public List<ImageInfo> Images { get; }

        public string ImageSectionNotes { get; }

        public ImageSectionViewModel(ReportTemplateInfo reportTemplateInfo, string name, int index, string imageSectionNotes, ReportSectionType sectionType)
            : base(name, index, reportTemplateInfo, sectionType)
        {
            Images = new List<ImageInfo>();
            ImageSectionNotes = imageSectionNotes;
            UpdateTemplateInfo();
        }

        protected override void UpdateTemplateInfo()
        {
            if (IsEnabled)
            {
                // Matched by section type only, so an existing section keeps its stored Index.
                var imageSection = ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == SectionType);

                if (imageSection == null)
                {
                    imageSection = new ReportSection
                    {
                        DisplayType = DisplayType.Image,
                        Index = Index,
                        Name = Name,
                        SectionType = SectionType
                    };
                    ReportTemplateInfo.Sections.Add(imageSection);
                }

                imageSection.Name = Name;
                // A hidden name is stored as null.
                if (!IsShowName) imageSection.Name = null;

                return;
            }

            ReportTemplateInfo.Sections.RemoveAll(t => t.SectionType == SectionType);
        }
    }
}
