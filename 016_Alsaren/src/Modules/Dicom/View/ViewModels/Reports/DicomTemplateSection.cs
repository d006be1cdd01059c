/*
 * DICOM print template section with a list of print formats, the selected format, a copy count and
 * preview placeholders for the image grid. The constructor builds FormatList from PrintFormat
 * minus an exclusion list and selects the first entry. LoadConfig may then replace the copies and
 * format from the "ReportConfig" system setting. Each Format change recomputes Rows, Columns and
 * PreviewItems through UpdateRowsAndColumns. GetPrintConfiguration passes the current copies and
 * format to a DicomPrintConfiguration, and Reset reloads the saved values.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.View.Reports.Sections;
using Alsaren.Modules.Dicom.Print;
using Alsaren.Modules.PrintModule;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Modules.Dicom.View.ViewModels.Reports
{
    public class DicomTemplateSection : TemplateSection
    {
        /// <summary>
        /// Written only through the private setters that UpdateRowsAndColumns calls.
        /// </summary>
        private int _columns;
        private int _rows;

        private PrintFormatViewModel _format;
        /// <summary>
        /// A different value recomputes the grid before raising the change, so listeners already
        /// see the new Rows, Columns and PreviewItems. An equal value does nothing. A null value
        /// throws inside UpdateRowsAndColumns, which reads its Format.
        /// </summary>
        public PrintFormatViewModel Format
        {
            get
            {
                return this._format;
            }
            set
            {
                if (this._format != value)
                {
                    this._format = value;
                    this.UpdateRowsAndColumns();
                    this.RaisePropertyChanged(() => this.Format);
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor in PrintFormat value order; its first entry is the
        /// fallback format.
        /// </summary>
        public IReadableList<PrintFormatViewModel> FormatList { get; private set; }

        public int Rows
        {
            get { return this._rows; }
            private set
            {
                if (this._rows != value)
                {
                    this._rows = value;
                    this.RaisePropertyChanged(() => this.Rows);
                }
            }
        }
        public int Columns
        {
            get { return this._columns; }
            private set
            {
                if (this._columns != value)
                {
                    this._columns = value;
                    this.RaisePropertyChanged(() => this.Columns);
                }
            }
        }

        /// <summary>
        /// Holds one placeholder object per grid cell, for example 6 for a 2X3 grid.
        /// </summary>
        public ObservableCollection<object> PreviewItems { get; private set; }

        public DicomTemplateSection()
        {
            this.SectionName = "DICOM";
            // Must exist before Format is first set, because the setter clears and refills it.
            this.PreviewItems = new ObservableCollection<object>();

            // Only the image grids (1X1 to 3X5) are offered: the template, file and DICOM-page
            // formats of the print module (another version's 4X5, 4X4 and 5X5 here) are left out.
            var formats = new NotificationList<PrintFormatViewModel>(null, 4);
            var hash = new System.Collections.Generic.List<PrintFormat> { PrintFormat.ImageOnlyA42X3, PrintFormat.ImageOnly6R2X3, PrintFormat.ImageOnlyS8R2X4,
                PrintFormat.JpegFile, PrintFormat.PdfFile, PrintFormat.XpsFile, PrintFormat.PrintLastPage, PrintFormat.PrintQRS, PrintFormat.ImageFile };
            foreach (PrintFormat format in System.Enum.GetValues(typeof(PrintFormat)))
            {
                // Every enum value not in the exclusion list gets a view model. A value that
                // UpdateRowsAndColumns and PrintFormatViewModel do not name shows as 1X1.
                if (hash.Contains(format)) continue;
                formats.Add(new PrintFormatViewModel(format));
            }
            this.FormatList = formats;
            // Fills Rows, Columns and PreviewItems before LoadConfig runs. If FormatList is empty,
            // FirstOrDefault returns null and the setter throws.
            this.Format = this.FormatList.FirstOrDefault();

            this.LoadConfig();
        }

        /// <summary>
        /// Changes nothing when the settings service or the "ReportConfig" string parameter is
        /// missing. Otherwise it parses the text into a ReportConfiguration and takes Copies from
        /// NumberOfDicomCopies and Format from the matching list entry.
        /// </summary>
        private void LoadConfig()
        {
            var manager = Alsaren.Infrastructure.ServiceManager.Instance.GetService<Services.SystemServices.ISystemSettingManager>();
            if (null != manager)
            {
                var parameter = manager.Parameters.TryGetItem("ReportConfig") as StringParameter;
                if (null != parameter)
                {
                    var config = new ReportConfiguration();
                    config.FromString(((Parameter<string>)parameter).Value);
                    this.Copies = config.NumberOfDicomCopies;
                    // A saved format that is not in the list, for example the excluded PdfFile,
                    // falls back to the first entry.
                    this.Format = this.FormatList.FirstOrDefault(x => x.Format == config.PrintFormat)
                        ?? this.FormatList.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Format starts as the first format in the list; LoadConfig replaces it only when the
        /// configuration exists.
        /// </summary>
        public override PrintConfiguration GetPrintConfiguration(string printerName)
        {
            // Reads Copies and the selected format at call time; Format must be non-null here.
            var config = new DicomPrintConfiguration(printerName);
            config.NumberOfCopies = this.Copies;
            config.Format = this.Format.Format;
            return config;
        }
        /// <summary>
        /// In ImagesRxC, R is rows and C is columns; for example, Images3X4 gives Rows 3 and
        /// Columns 4. Formats not listed get a 1 by 1 grid.
        /// </summary>
        private void UpdateRowsAndColumns()
        {
            switch (this._format.Format)
            {
                case PrintFormat.Images1X1:
                    {
                        this.Columns = 1;
                        this.Rows = 1;
                        break;
                    }
                case PrintFormat.Images1X2:
                    {
                        this.Columns = 2;
                        this.Rows = 1;
                        break;
                    }
                case PrintFormat.Images2X1:
                    {
                        this.Columns = 1;
                        this.Rows = 2;
                        break;
                    }
                case PrintFormat.Images2X2:
                    {
                        this.Columns = 2;
                        this.Rows = 2;
                        break;
                    }
                case PrintFormat.Images1X3:
                    {
                        this.Columns = 3;
                        this.Rows = 1;
                        break;
                    }
                case PrintFormat.Images3X1:
                    {
                        this.Columns = 1;
                        this.Rows = 3;
                        break;
                    }
                case PrintFormat.Images3X2:
                    {
                        this.Columns = 2;
                        this.Rows = 3;
                        break;
                    }
                case PrintFormat.Images2X3:
                    {
                        this.Columns = 3;
                        this.Rows = 2;
                        break;
                    }
                case PrintFormat.Images3X3:
                    {
                        this.Columns = 3;
                        this.Rows = 3;
                        break;
                    }
                case PrintFormat.Images3X4:
                    {
                        this.Columns = 4;
                        this.Rows = 3;
                        break;
                    }
                case PrintFormat.Images3X5:
                    {
                        this.Columns = 5;
                        this.Rows = 3;
                        break;
                    }
                default:
                    {
                        this.Columns = 1;
                        this.Rows = 1;
                        break;
                    }
            }

            // Rebuilt from scratch with Columns times Rows placeholders; for example, 3X5 gives
            // 15.
            this.PreviewItems.Clear();
            int count = this.Columns * this.Rows;
            for (int i = 0; i < count; i++)
                this.PreviewItems.Add(new object());
        }

        /// <summary>
        /// base.Reset runs first and LoadConfig then reapplies the saved copies and format. When
        /// the settings are missing, both stay as they were after base.Reset. The Copies
        /// notification is raised even when the value is unchanged.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.LoadConfig();

            this.RaisePropertyChanged(() => this.Copies);
        }
    }
}
