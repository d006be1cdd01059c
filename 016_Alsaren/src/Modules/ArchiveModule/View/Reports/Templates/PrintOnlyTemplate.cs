/*
 * Lays out print-only pages that carry a grid of clip images, using the same file-name parsing,
 * paging and header-plus-table page shape as the image-only template. The key difference is the
 * 2-column, 1-row layout: there, ImageOnlyForPrinterPaperParameters sizes each cell for an image
 * turned on its side, and GeneratePageBlocks rotates each image a quarter turn to fill it. Frame
 * borders are always white, and the preview snapshot is built once and cached. LoadReportStyles
 * must run before the snapshot or any page is built, because both read ImageOnlyStyles.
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
    /// Print template whose pages are generated in code from the selected clip images.
    /// </summary>
    public class PrintOnlyTemplate : ReportTemplate
    {
        public PrintOnlyTemplate(string templateName, string templateUrl, ImageOnlyPaperParameters imageOnlyPaperParameters)
            : base(TypeName, templateUrl)
        {
            TemplateName = templateName;
            ImageParameter = imageOnlyPaperParameters;
        }

        /// <summary>
        /// Type key handed to the base template.
        /// </summary>
        public static readonly string TypeName = "Print";

        internal ImageOnlyStyles ImageOnlyStyles { get; private set; }

        /// <summary>
        /// Grid shape plus cell sizes, computed from the first document that needs them and then
        /// reused.
        /// </summary>
        internal readonly ImageOnlyPaperParameters ImageParameter;

        /// <summary>
        /// Parses "&lt;label&gt;_&lt;paper&gt;_&lt;columns&gt;X&lt;rows&gt;" just as the image-only
        /// template does, but attaches printer parameters so the 2 × 1 layout gets rotated sizing.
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
                    var paperNumberInfo = names[names.Length - 1].Split('X');
                    if (paperNumberInfo.Length == 2)
                    {
                        int rows;
                        int columns;
                        if (int.TryParse(paperNumberInfo[0], out columns) && int.TryParse(paperNumberInfo[1], out rows))
                        {
                            var paperSize = names[names.Length - 2];
                            var paperParameters = new ImageOnlyForPrinterPaperParameters(paperSize, rows, columns);
                            return new PrintOnlyTemplate(templateName, templateFullName, paperParameters);
                        }
                    }

                }
            }

            Logger.WriteLineError("Failed to create ImageOnly Template, can't analysis the template name ");
            return null;
        }


        /// <summary>
        /// Reads the styles from the first document only; later calls keep them.
        /// </summary>
        internal override void LoadReportStyles(FlowDocument flowDocument)
        {
            if (ImageOnlyStyles == null)
            {
                ImageOnlyStyles = new ImageOnlyStyles(flowDocument);
            }
        }


        /// <summary>
        /// Built once on first request and never rebuilt, since this template has no background
        /// toggle.
        /// </summary>
        private FlowDocument _snapShotDocument;

        /// <summary>
        /// Replaces the base snapshot's blocks with an empty grid sized from the snapshot table
        /// dimensions in application resources.
        /// </summary>
        protected override FlowDocument GenerateSnapShot()
        {
            if (_snapShotDocument == null)
            {
                _snapShotDocument = base.GenerateSnapShot();
                _snapShotDocument.Blocks.Clear();

                var width = ImageOnlyStyles.SnapShotImageTableWidth;
                var height = ImageOnlyStyles.SnapShotImageTableHeight;

                var imageWidth = width/ImageParameter.ImageNumberOfColumns;
                var imageHeight = height/ImageParameter.ImageNumberOfRows;

                var blocks = GeneratePageBlocks(imageWidth, imageHeight);

                _snapShotDocument.Blocks.AddRange(blocks);
            }
            return _snapShotDocument;
        }

        /// <summary>
        /// Without a template or data context the document is returned as loaded.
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
        /// Splits the selected images into pages of columns × rows, rounding up, so 5 images on a 2
        /// × 1 grid give 3 pages with one image on the last.
        /// </summary>
        private void GeneratePageContent(FlowDocument flowDocument, ClipImagesSection clipImagesSection)
        {
            if (flowDocument == null || clipImagesSection == null || !clipImagesSection.IsWorking ||
                clipImagesSection.SelectedImages.Count <= 0)
            {
                return;
            }


            // Cell sizes are computed once and then reused for later documents.
            if (!ImageParameter.IsImageParametersCaculated)
            {
                ImageParameter.CaculateImageParameters(flowDocument);
            }

            flowDocument.Blocks.Clear();

            var imageCount = ImageParameter.ImageNumberOfColumns*ImageParameter.ImageNumberOfRows;

            var sectionCount = clipImagesSection.SelectedImages.Count;
            var pageCount = (sectionCount%imageCount) == 0 ? sectionCount/imageCount : sectionCount/imageCount + 1;

            // A working copy, so the section's own list is not changed when consumed images are
            // removed.
            var restImages = new List<ReportClipImageViewModel>(clipImagesSection.SelectedImages);

            //generate image-only pages and insert them to FlowDocument
            for (var index = 0; index < pageCount; index++)
            {
                var imagesForOnePage = restImages.Take(imageCount).ToList();

                var blocks = GeneratePageBlocks(ImageParameter.ImageWidth, ImageParameter.ImageBorderHeight,
                                                ImageParameter.ImageHeight, imagesForOnePage);
                flowDocument.Blocks.AddRange(blocks);

                foreach (var reportClipImageViewModel in imagesForOnePage)
                {
                    restImages.Remove(reportClipImageViewModel);
                }
            }
        }

        /// <summary>
        /// Builds one page from a header block and an image table, using empty frames when no
        /// images are given.
        /// </summary>
        private IEnumerable<Block> GeneratePageBlocks(double imageWidth, double imageBorderHeight,
                                                      double? imageHeight = null,
                                                      IList<ReportClipImageViewModel> images = null)
        {
            // The 2-column, 1-row layout is the only one that turns images on their side, matching
            // the sizing in ImageOnlyForPrinterPaperParameters.
            bool isRotate = false;
            if (ImageParameter.ImageNumberOfColumns ==2 && ImageParameter.ImageNumberOfRows == 1)
            { 
               isRotate = true; 
            }

            var blocks = new List<Block>();

            var imageCount = images == null
                                 ? ImageParameter.ImageNumberOfColumns*ImageParameter.ImageNumberOfRows
                                 : images.Count;

            //report header: add a large white content control for insert snapshot image
            var headerContainer = new ContentControl
            {
                Style = ImageOnlyStyles.HeaderStyle
            };
            blocks.Add(new BlockUIContainer(headerContainer));

            //generate image table
            var imageTable = new Table
            {
                Style = ImageOnlyStyles.ImageTableStyle,
            };

            // A single image is aligned left.
            if ((images != null) && (images.Count == 1))
            {
                imageTable.TextAlignment = TextAlignment.Left;
            }

            var group = new TableRowGroup();
            imageTable.RowGroups.Add(group);

            for (var columnIndex = 0; columnIndex < ImageParameter.ImageNumberOfColumns; columnIndex++)
            {
                imageTable.Columns.Add(new TableColumn());
            }

            for (var imageIndex = 0; imageIndex < imageCount; imageIndex++)
            {
                // Starts a new row at each multiple of the column count, leaving a short last row
                // when images run out.
                if ((imageIndex%ImageParameter.ImageNumberOfColumns) == 0)
                {
                    group.Rows.Add(new TableRow());
                }

                var tableRow = group.Rows[group.Rows.Count - 1];
                var paragraph = new Paragraph();

                // Borders are always white here, whatever the background setting.
                var frame = new Border
                                {
                                    Width = imageWidth,
                                    Height = imageBorderHeight,
                                    BorderThickness = new Thickness(1d),
                                    BorderBrush = Brushes.White
                                };

                // Images are added only when a height and images are supplied, which the preview
                // never does.
                if (imageHeight.HasValue && (images != null))
                {
                    var image = new Image
                                    {
                                        Stretch = Stretch.Uniform,
                                        Width = imageWidth,
                                        Height = imageHeight.Value,
                                        Name = string.Format("imagesInTable{0}", imageIndex),
                                        Source =
                                            ClipboardUtility.CreateBitmapImage(
                                                images[imageIndex].Image.GetSnapshotFilePath())
                                    };
                    // The image is laid out with width and height swapped and then turned −90°, so
                    // its footprint is back to imageWidth across and imageHeight down.
                    if (isRotate)
                    {
                        image.Width = imageHeight.Value;
                        image.Height = imageWidth;
                        image.LayoutTransform = new RotateTransform(-90.0, frame.Width / 2, frame.Height / 2);
                    }
                    RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                    frame.Child = image;
                    // Removes the border once an image fills the frame.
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
    /// Paper parameters that give the 2-column, 1-row layout cells sized for sideways images and
    /// fall back to the base formulas for every other grid.
    /// </summary>
    public class ImageOnlyForPrinterPaperParameters : ImageOnlyPaperParameters
    {
        public ImageOnlyForPrinterPaperParameters(string paperSize, int imageNumberOfRows, int imageNumberOfColumns)
            : base(paperSize, imageNumberOfRows, imageNumberOfColumns)
        {
        }

        /// <summary>
        /// Table height and width are worked out as in the base class: page height less header,
        /// padding and margins, and page width less side padding.
        /// </summary>
        protected override void OnCaculateImageParameters(FlowDocument flowDocument)
        {
            var styles = new ImageOnlyStyles(flowDocument);

            var tableHeight = flowDocument.PageHeight - styles.HeaderHeight - flowDocument.PagePadding.Top -
                              styles.ImageTableMargin.Top - flowDocument.PagePadding.Bottom - styles.ImageTableMargin.Bottom;
            var tableWidth = flowDocument.PageWidth - flowDocument.PagePadding.Left - flowDocument.PagePadding.Right;
            var rate = ClipImageAspectRatioExtension.AspectRatio;

            // Because the image will be turned on its side, the ratio is applied to the cell
            // height over width, which is the opposite of the base layout.
            if (ImageNumberOfColumns == 2 && ImageNumberOfRows == 1)
            {
                var tmpSpacing = (styles.ImageTableCellSpacing*2);
                // Two cell spacings are taken out of the width before it is halved; for a width of
                // 800 and spacing 2 that is (800 − 4) / 2 = 398.
                var imageWidth = (tableWidth - tmpSpacing)/2;
                var imageHeight = tableHeight - styles.ImageTableCellSpacing;
                
                // The aspect of the free cell, height over width.
                var tmpRate = imageHeight/imageWidth;

                // Shrinks whichever side overflows; with a height of 998, width 398 and a ratio of
                // 4/3, 1.333 < 2.51, so the height becomes 398 × 1.333 ≈ 530.7.
                if (rate > tmpRate)
                {
                    imageWidth = imageHeight/rate;
                }
                else
                {
                    imageHeight = imageWidth*rate;
                }

                ImageWidth = imageWidth;
                ImageHeight = imageHeight;

                // The frame height still spreads the whole table height over the rows.
                ImageBorderHeight = CaculateImageBorderHeight(tableHeight, styles.ImageTableCellSpacing);

                IsImageParametersCaculated = true;
            }
            else
            {
                //calc the actual image width
                ImageWidth = GetMaxImageWidth(tableWidth, tableHeight, styles.ImageTableMargin,
                                                     styles.ImageTableCellSpacing, rate);
                //calc the actual image height
                ImageHeight = ImageWidth/rate;

                //calc the image border height for image table
                ImageBorderHeight = CaculateImageBorderHeight(tableHeight, styles.ImageTableCellSpacing);

                IsImageParametersCaculated = true;
            }
        }

        /// <summary>
        /// The base versions are private, so this class has its own copies with identical formulas:
        /// it uses the height-limited width when the width-limited height would overflow the row.
        /// </summary>
        private double GetMaxImageWidth(double tableWidth, double tableHeight, Thickness tableMargin,
                                        double cellSpacing, double rate)
        {
            //the image width calculate by width
            var width1 = (tableWidth - cellSpacing*ImageNumberOfColumns - (tableMargin.Left + tableMargin.Right))/
                         ImageNumberOfColumns;
            //the image width calculate by height
            var width2 = (tableHeight - cellSpacing*ImageNumberOfRows - (tableMargin.Top + tableMargin.Bottom))/
                         ImageNumberOfRows;

            var width = width1/rate >= width2 ? width2*rate : width1;

            return width;
        }

        /// <summary>
        /// Spreads the table height over the rows after one spacing per row plus one.
        /// </summary>
        private double CaculateImageBorderHeight(double imageTableHeight, double cellSpacing)
        {
            var result = (imageTableHeight - cellSpacing*(ImageNumberOfRows + 1))/ImageNumberOfRows;
            return result;
        }
    }
}
