/*
 * Lays out report pages that hold nothing but a grid of clip images, each page being a header
 * block followed by a table of framed cells. CreateTemplate reads the paper size and grid shape
 * from the template file name into an ImageOnlyPaperParameters. That object works out the cell
 * geometry once from the first document's page size and the styles, then keeps it.
 * OnCreateFlowDocument loads the template and splits the selected images into pages of columns ×
 * rows. GeneratePageBlocks builds one page, either with real images or, for the preview snapshot,
 * as empty frames whose border colour follows IsBlackBackground. LoadReportStyles must have run
 * before the snapshot is built, because both page builders read ImageOnlyStyles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule.View.Reports.Sections;
using Alsaren.Modules.ClipboardModule.Utilities;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Templates
{
    /// <summary>
    /// Report template whose pages are built in code from the selected clip images rather than from
    /// bound template content.
    /// </summary>
    public class ImageOnlyTemplate : ReportTemplate
    {
        /// <summary>
        /// The background toggle is shown and starts black, so snapshot frames start with white
        /// borders.
        /// </summary>
        public ImageOnlyTemplate(string templateName, string templateUrl, ImageOnlyPaperParameters imageOnlyPaperParameters)
            : base(TypeName, templateUrl)
        {
            TemplateName = templateName;
            ImageParameter = imageOnlyPaperParameters;
            IsBlackBackgroundVisible = true;
            IsBlackBackground = true;
        }
        
        /// <summary>
        /// Type key handed to the base template.
        /// </summary>
        public static readonly string TypeName = "ImageOnly";

        /// <summary>
        /// Cached preview document; OnIsBackgroundChanged replaces it so the frame colours match
        /// the new background.
        /// </summary>
        private FlowDocument _snapShotDocument;

        /// <summary>
        /// Grid shape plus cell sizes; the sizes are computed on first use and reused for every
        /// later document from this template.
        /// </summary>
        internal readonly ImageOnlyPaperParameters ImageParameter;
        internal ImageOnlyStyles ImageOnlyStyles { get; private set; }

        /// <summary>
        /// Expects a file name of three underscore-separated parts: a translatable label, the paper
        /// size and "&lt;columns&gt;X&lt;rows&gt;"; for "Label_A4_2X3" that gives columns 2, rows 3
        /// and the paper size "A4".
        /// </summary>
        public static ReportTemplate CreateTemplate(string templateFullName)
        {
            var name = Path.GetFileNameWithoutExtension(templateFullName);
            if (!string.IsNullOrEmpty(name))
            {
                var names = name.Split('_');
                if (names.Length == 3)
                {
                    var templateName = string.Format("{0} {1} {2}", TranslateHelper.Translate(names[0]), names[1], names[2]);
                    // The split uses an upper-case 'X' only, so a lower-case separator fails the
                    // length check.
                    var paperNumberInfo = names[names.Length - 1].Split('X');
                    if (paperNumberInfo.Length == 2)
                    {
                        int rows;
                        int columns;
                        if (int.TryParse(paperNumberInfo[0], out columns) && int.TryParse(paperNumberInfo[1], out rows))
                        {
                            var paperSize = names[names.Length - 2];
                            var paperParameters = new ImageOnlyPaperParameters(paperSize, rows, columns);
                            return new ImageOnlyTemplate(templateName, templateFullName, paperParameters);
                        }
                    }

                }
            }

            // Any name that does not match the pattern ends here and yields null, so callers must
            // handle a missing template.
            Logger.WriteLineError("Failed to create ImageOnly Template, can't analysis the template name ");
            return null;
        }


        /// <summary>
        /// Styles are read only once, from the first document passed in; later documents reuse
        /// them.
        /// </summary>
        internal override void LoadReportStyles(FlowDocument flowDocument)
        {
            if (ImageOnlyStyles == null)
            {
                ImageOnlyStyles = new ImageOnlyStyles(flowDocument);
            }
        }
        
        /// <summary>
        /// Rebuilds the preview: the base snapshot is kept only as a container, and its blocks are
        /// replaced by an empty grid sized from the snapshot table dimensions in application
        /// resources.
        /// </summary>
        private void GenerateImageOnlySnapShot()
        {
            _snapShotDocument = base.GenerateSnapShot();
            _snapShotDocument.Blocks.Clear();

            var width = ImageOnlyStyles.SnapShotImageTableWidth;
            var height = ImageOnlyStyles.SnapShotImageTableHeight;

            // For example a 600 wide, 400 high snapshot table with 2 columns and 4 rows gives
            // cells 300 wide and 100 high.
            var imageWidth = width/ImageParameter.ImageNumberOfColumns;
            var imageHeight = height/ImageParameter.ImageNumberOfRows;
            
            // The cell height goes in as the frame height and no image height or images are
            // passed, so only empty bordered frames are drawn.
            var blocks = GeneratePageBlocks(imageWidth, imageHeight);

            _snapShotDocument.Blocks.AddRange(blocks);
        }

        /// <summary>
        /// The preview has to be rebuilt, not just re-notified, because the frame border brush is
        /// fixed when the blocks are created.
        /// </summary>
        protected override void OnIsBackgroundChanged()
        {
            GenerateImageOnlySnapShot();
            RaisePropertyChanged(()=>SnapShot);
        }

        /// <summary>
        /// Builds the preview lazily on first request and returns the cached document afterwards.
        /// </summary>
        protected override FlowDocument GenerateSnapShot()
        {
            if (_snapShotDocument == null)
            {
                GenerateImageOnlySnapShot();
            }
            return _snapShotDocument;
        }


        /// <summary>
        /// A null template or data context returns the document unchanged, without image pages.
        /// </summary>
        protected override FlowDocument OnCreateFlowDocument(ReportEditViewModel dataContext)
        {
            var flowDocument = LoadTemplate();

            if (flowDocument != null && dataContext != null)
            {
                flowDocument.DataContext = dataContext;
                GeneratePageContent(flowDocument, dataContext.ClipImageSection);
            }

            return flowDocument;
        }

        /// <summary>
        /// Fills the document with pages of images; nothing changes if the section is missing, not
        /// working or has no selected images.
        /// </summary>
        private void GeneratePageContent(FlowDocument flowDocument, ClipImagesSection clipImagesSection)
        {
            if (flowDocument == null || clipImagesSection == null || !clipImagesSection.IsWorking ||
                clipImagesSection.SelectedImages.Count <= 0)
            {
                return;
            }

            
            // Cell sizes depend on the page size, so they are worked out from the first document
            // that reaches this point and then kept.
            if (!ImageParameter.IsImageParametersCaculated)
            {
                ImageParameter.CaculateImageParameters(flowDocument);
            }
            
            // Drops the template's own blocks so only the generated pages remain.
            flowDocument.Blocks.Clear();
            
            var imageCount = ImageParameter.ImageNumberOfColumns * ImageParameter.ImageNumberOfRows;

            var sectionCount = clipImagesSection.SelectedImages.Count;
            // Rounds the page count up; for example 7 images on a 2 × 3 grid gives 7 / 6 = 1 with
            // remainder 1, so 2 pages.
            var pageCount = (sectionCount % imageCount) == 0 ? sectionCount / imageCount : sectionCount / imageCount + 1;

            // Works on a copy so removing consumed images leaves the section's list untouched.
            var restImages = new List<ReportClipImageViewModel>(clipImagesSection.SelectedImages);
            
            //generate image-only pages and insert them to FlowDocument
            for (var index = 0; index < pageCount; index++)
            {
                // Takes up to one page of images; the last page may hold fewer.
                var imagesForOnePage = restImages.Take(imageCount).ToList();

                var blocks = GeneratePageBlocks(ImageParameter.ImageWidth, ImageParameter.ImageBorderHeight, ImageParameter.ImageHeight, imagesForOnePage);
                flowDocument.Blocks.AddRange(blocks);

                foreach (var reportClipImageViewModel in imagesForOnePage)
                {
                    // Removes this page's images so the next pass starts after them.
                    restImages.Remove(reportClipImageViewModel);
                }
            }
        }

        /// <summary>
        /// Returns one page: a header block and then an image table. When images is null it fills
        /// the full grid with empty frames; otherwise it makes one cell per image.
        /// </summary>
        private IEnumerable<Block> GeneratePageBlocks(double imageWidth, double imageBorderHeight, double? imageHeight = null, IList<ReportClipImageViewModel> images = null)
        {
            var blocks = new List<Block>();

            var imageCount = images == null
                                 ? ImageParameter.ImageNumberOfColumns * ImageParameter.ImageNumberOfRows
                                 : images.Count;
            
            //report header: add a large white content control for insert snapshot image
            var headerContainer = new ContentControl
            {
                Style = ImageOnlyStyles.HeaderStyle
            };
            // The header is an empty styled control that reserves space at the top of the page.
            blocks.Add(new BlockUIContainer(headerContainer));

            //generate image table
            var imageTable = new Table
            {
                Style = ImageOnlyStyles.ImageTableStyle,
            };

            // A lone image is aligned left instead of following the table style's alignment.
            if ((images != null) && (images.Count == 1))
            {
                imageTable.TextAlignment = TextAlignment.Left;
            }

            var group = new TableRowGroup();
            imageTable.RowGroups.Add(group);

            // The column count stays fixed even when fewer images fill the page, so a partial last
            // row keeps the same cell widths.
            for (var columnIndex = 0; columnIndex < ImageParameter.ImageNumberOfColumns; columnIndex++)
            {
                imageTable.Columns.Add(new TableColumn());
            }

            for (var imageIndex = 0; imageIndex < imageCount; imageIndex++)
            {
                // A new row starts at every multiple of the column count; with 3 columns and 5
                // images the rows hold indices 0–2 and 3–4.
                if ((imageIndex % ImageParameter.ImageNumberOfColumns) == 0)
                {
                    group.Rows.Add(new TableRow());
                }

                var tableRow = group.Rows[group.Rows.Count - 1];
                var paragraph = new Paragraph();

                // White frames on a black background and black frames otherwise, so empty cells
                // stay visible.
                SolidColorBrush solidColorBrush = IsBlackBackground ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Colors.Black);

                var frame = new Border
                {
                    Width = imageWidth,
                    Height = imageBorderHeight,
                    BorderThickness = new Thickness(1d),
                    BorderBrush = solidColorBrush
                };

                // Real images are placed only when both a height and an image list are given; the
                // preview path supplies neither.
                if (imageHeight.HasValue && (images != null))
                {
                    var image = new Image
                    {
                        Stretch = Stretch.Uniform,
                        Width = imageWidth,
                        Height = imageHeight.Value,
                        Name = string.Format("imagesInTable{0}", imageIndex),
                        Source =
                            ClipboardUtility.CreateBitmapImage(images[imageIndex].Image.GetSnapshotFilePath())
                    };
                    // High-quality scaling keeps downsized snapshots sharp in print.
                    RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                    frame.Child = image;
                    // The frame border is removed once it holds an image, so the border only
                    // outlines empty cells.
                    frame.BorderThickness = new Thickness(0d);
                }

                paragraph.Inlines.Add(frame);

                tableRow.Cells.Add(new TableCell(paragraph));
            }

            blocks.Add(imageTable);

            return blocks;
        }
    }

    /// <summary>
    /// Holds the grid shape parsed from the template name and the cell sizes derived from the page;
    /// the sizes are valid only after CaculateImageParameters has run.
    /// </summary>
    public class ImageOnlyPaperParameters
    {
        public string PaperSize { get; private set; }
        public int ImageNumberOfColumns { get; private set; }
        public int ImageNumberOfRows { get; private set; }
        public double ImageWidth { get; protected set; }
        public double ImageHeight { get; protected set; }
        public double ImageBorderHeight { get; protected set; }
        public bool IsImageParametersCaculated { get; protected set; }
        internal ImageOnlyStyles ImageOnlyStyles { get; private set; }

        /// <summary>
        /// Takes rows before columns, while CreateTemplate parses columns before rows from the
        /// name.
        /// </summary>
        public ImageOnlyPaperParameters(string paperSize, int imageNumberOfRows, int imageNumberOfColumns)
        {
            PaperSize = paperSize;
            ImageNumberOfRows = imageNumberOfRows;
            ImageNumberOfColumns = imageNumberOfColumns;
        }

        /// <summary>
        /// Public entry point; subclasses change the layout by overriding
        /// OnCaculateImageParameters.
        /// </summary>
        public void CaculateImageParameters(FlowDocument flowDocument)
        {
            OnCaculateImageParameters(flowDocument);
        }

        protected virtual void OnCaculateImageParameters(FlowDocument flowDocument)
        {
            var styles = new ImageOnlyStyles(flowDocument);

            // Table height is the page height minus the header, the top and bottom page padding
            // and the table's top and bottom margins.
            var tableHeight = flowDocument.PageHeight - styles.HeaderHeight - flowDocument.PagePadding.Top -
                              styles.ImageTableMargin.Top - flowDocument.PagePadding.Bottom - styles.ImageTableMargin.Bottom;
            var tableWidth = flowDocument.PageWidth - flowDocument.PagePadding.Left - flowDocument.PagePadding.Right;
            // The ratio is used as width divided by height, since the image height is the width
            // divided by it.
            var rate = ClipImageAspectRatioExtension.AspectRatio;

            //calc the actual image width
            ImageWidth = GetMaxImageWidth(tableWidth, tableHeight, styles.ImageTableMargin,
                                                 styles.ImageTableCellSpacing, rate);
            //calc the actual image height
            ImageHeight = ImageWidth/rate;

            //calc the image border height for image table
            ImageBorderHeight = CaculateImageBorderHeight(tableHeight, styles.ImageTableCellSpacing);

            IsImageParametersCaculated = true;
        }

        private double GetMaxImageWidth(double tableWidth, double tableHeight, Thickness tableMargin,
                                        double cellSpacing, double rate)
        {
            //the image width calculate by width
            var width1 = (tableWidth - cellSpacing*ImageNumberOfColumns - (tableMargin.Left + tableMargin.Right))/
                         ImageNumberOfColumns;
            //the image width calculate by height
            var width2 = (tableHeight - cellSpacing*ImageNumberOfRows - (tableMargin.Top + tableMargin.Bottom))/
                         ImageNumberOfRows;

            // Picks whichever side limits the cell; with width1 300, width2 200 and a ratio of
            // 4/3, 300 / 1.333 = 225 is at least 200, so the width becomes 200 × 1.333 ≈ 266.7 and
            // the height is limited to 200.
            var width = width1/rate >= width2 ? width2*rate : width1;

            return width;
        }

        private double CaculateImageBorderHeight(double imageTableHeight, double cellSpacing)
        {
            // Spreads the table height over the rows after one spacing per row plus one; for a
            // height of 900, spacing 2 and 3 rows that gives (900 − 8) / 3 ≈ 297.3.
            var result = (imageTableHeight - cellSpacing*(ImageNumberOfRows + 1))/ImageNumberOfRows;
            return result;
        }
    }

    /// <summary>
    /// Layout values and styles for image-only pages; the snapshot sizes come from application
    /// resources and the rest from the document, each with a default.
    /// </summary>
    internal class ImageOnlyStyles
    {
        public double SnapShotImageTableHeight { get; private set; }
        public double SnapShotImageTableWidth { get; private set; }
        public double HeaderHeight { get; private set; }

        public double HeaderFontSize { get; private set; }

        public double BlockUIContainerFontSize { get; private set; }

        public double ImageTableCellSpacing { get; private set; }

        public Thickness ImageTableMargin { get; private set; }

        public Style HeaderStyle { get; private set; }

        public Style ImageTableStyle { get; private set; }

        ///<summary>reads the ImageOnly styles from the application resources and the flow document</summary>
        public ImageOnlyStyles(FlowDocument flowDocument)
        {
            // A null document is only logged, and the lookups below still run with it.
            if (flowDocument == null)
            {
                Logger.WriteLineError("FlowDocument not found!");
            }

            // The resources are unboxed straight to double, so they must be stored as doubles.
            SnapShotImageTableWidth = (double) Application.Current.Resources["Report.ImageOnly.SnapShot.ImageTable.Width"];
            SnapShotImageTableHeight = (double)Application.Current.Resources["Report.ImageOnly.SnapShot.ImageTable.Height"];

            // Fallbacks apply when the document gives no value: header height 76, font sizes 12,
            // cell spacing 2 and a top-only table margin of 10.
            HeaderHeight = ReportStyleUtility.ParseDouble(flowDocument, "Report.ImageOnly.Header.ContentControl.Height", 76);
            HeaderFontSize = ReportStyleUtility.ParseDouble(flowDocument, "Report.ImageOnly.Header.FontSize", 12);
            BlockUIContainerFontSize = ReportStyleUtility.ParseDouble(flowDocument, "Report.ImageOnly.Header.BlockUIContentControl.FontSize", 12);
            ImageTableCellSpacing = ReportStyleUtility.ParseDouble(flowDocument, "Report.ImageOnly.ImageTable.CellSpacing", 2);
            ImageTableMargin = ReportStyleUtility.ParseThickness(flowDocument, "Report.ImageOnly.ImageTable.Margin", "0,10,0,0");


            // Header and table styles are applied directly to the generated header control and
            // table.
            HeaderStyle = ReportStyleUtility.ParseStyle(flowDocument, "Report.ImageOnly.Header.ContentControlStyle");
            ImageTableStyle = ReportStyleUtility.ParseStyle(flowDocument, "Report.ImageOnly.ImageTableStyle");
        }
    }
}
