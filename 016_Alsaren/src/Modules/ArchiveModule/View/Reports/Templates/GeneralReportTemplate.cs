/*
 * Sizes report images for the general template, where the column count is selectable. In
 * single-column layout the width is a resource-configured fraction of the column width, chosen by
 * the image size setting; with more columns the width is split evenly. The factors are read from
 * "Report" resources, defaulting to 0.55, 0.75 and 1.
 */
using System.Windows;
using System.Windows.Documents;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Templates
{
    public class GeneralReportTemplate : ReportTemplate
    {
        public static readonly string TypeName = "General";

        private readonly double _smallSizeFactor;
        private readonly double _middleSizeFactor;
        private readonly double _largeSizeFactor;

        /// <summary>
        /// Private; instances are created through CreateTemplate.
        /// </summary>
        private GeneralReportTemplate(string templateUrl)
            : base(TypeName, templateUrl)
        {
            IsColumnCountSelectable = true;

            _smallSizeFactor = ResourceManager.GetValue<double>("Report", "SmallGenetalImageSizeFactor", 0.55);
            _middleSizeFactor = ResourceManager.GetValue<double>("Report", "MiddleGenetalImageSizeFactor", 0.75);
            _largeSizeFactor = ResourceManager.GetValue<int>("Report", "LargeGenetalImageSizeFactor", 1);
        }

        public static ReportTemplate CreateTemplate(string templateUrl)
        {
            return new GeneralReportTemplate(templateUrl);
        }

        /// <summary>
        /// Example: ColumnWidth 600, CellSpacing 10. Three columns give (600 - 30) / 3 = 190. One
        /// column at Small gives (600 - 10) * 0.55 = 324.5, and an unknown size uses the middle
        /// factor.
        /// </summary>
        protected override double CaculateImageWidth(FlowDocument flowDocument, Table imageTables, int rowCount)
        {
            if (ColumnCount == 1)
            {
                switch (ImageSize)
                {
                    case ReportImageSizeEnum.Large:
                        return (flowDocument.ColumnWidth - imageTables.CellSpacing) * _largeSizeFactor;

                    case ReportImageSizeEnum.Middle:
                        return (flowDocument.ColumnWidth - imageTables.CellSpacing) * _middleSizeFactor;

                    case ReportImageSizeEnum.Small:
                        return (flowDocument.ColumnWidth - imageTables.CellSpacing) * _smallSizeFactor;

                    default:
                        return (flowDocument.ColumnWidth - imageTables.CellSpacing) * _middleSizeFactor;
                }

            }
            return (flowDocument.ColumnWidth - imageTables.CellSpacing * ColumnCount) / ColumnCount;
        }

        /// <summary>
        /// Image size only affects single-column layout, so the size option is shown only when
        /// ColumnCount is 1.
        /// </summary>
        protected override void OnColomnCountChanged()
        {
            IsImageSizeVisible = ColumnCount == 1;
        }
    }
}
