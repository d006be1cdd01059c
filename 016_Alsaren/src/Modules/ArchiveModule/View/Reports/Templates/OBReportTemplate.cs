/*
 * Sets up the standard image-grid report template. It names the template "REPRO" or "OB" from a
 * product setting, and it sizes images either from configurable size factors for a single column
 * or by splitting the column width evenly across several columns.
 */
using System.Windows;
using System.Windows.Documents;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Templates
{
    public class OBReportTemplate : ReportTemplate
    {
        /// <summary>
        /// Chosen once when the type is loaded: a scene-mode setting of 1 selects "REPRO", any
        /// other value "OB".
        /// </summary>
        public static readonly string TypeName = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0) ==1?"REPRO":"OB";

        /// <summary>
        /// Fractions of the available width used for a single column, read from the "Report"
        /// settings with defaults 0.55, 0.75 and 1.
        /// </summary>
        private readonly double _smallSizeFactor;
        private readonly double _middleSizeFactor;
        private readonly double _largeSizeFactor;

        public OBReportTemplate(string templateUrl)
            : base(TypeName, templateUrl)
        {
            IsColumnCountSelectable = true;
            _smallSizeFactor = ResourceManager.GetValue("Report", "SmallOBImageSizeFactor", 0.55);
            _middleSizeFactor = ResourceManager.GetValue("Report", "MiddleOBImageSizeFactor", 0.75);
            _largeSizeFactor = ResourceManager.GetValue("Report", "LargeOBImageSizeFactor", 1);
        }

        public static ReportTemplate CreateTemplate(string templateUrl)
        {
            return new OBReportTemplate(templateUrl);
        }

        /// <summary>
        /// In single-column mode the width is the column width less one cell spacing, scaled by the
        /// chosen size factor, and an unknown size falls back to the middle factor. With several
        /// columns the remaining width is shared evenly; for 600 width, spacing 4 and 3 columns
        /// that is (600 − 12) / 3 = 196.
        /// </summary>
        protected override double CaculateImageWidth(FlowDocument flowDocument, Table imageTables, int rowCount)
        {
            if (ColumnCount == 1)
            {
                switch (ImageSize)
                {
                    case ReportImageSizeEnum.Large:
                        return (flowDocument.ColumnWidth - imageTables.CellSpacing)*_largeSizeFactor;
                    case ReportImageSizeEnum.Middle:
                        return (flowDocument.ColumnWidth - imageTables.CellSpacing) * _middleSizeFactor;
                    case ReportImageSizeEnum.Small:
                        return (flowDocument.ColumnWidth - imageTables.CellSpacing)*_smallSizeFactor;
                    default:
                        return (flowDocument.ColumnWidth - imageTables.CellSpacing) * _middleSizeFactor;
                }
            }
            else
            {
                return (flowDocument.ColumnWidth - (imageTables.CellSpacing*ColumnCount))/ColumnCount;
            }
        }

        /// <summary>
        /// The size choice only affects single-column layouts, so it is shown only then.
        /// </summary>
        protected override void OnColomnCountChanged()
        {
            IsImageSizeVisible = (ColumnCount == 1);
        }
    }
}
