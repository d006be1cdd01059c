/*
 * Base for the converters that turn one report template section into a WPF flow-document Section.
 * GenerateSection stores the template, column width and view model on the instance, then calls the
 * subclass's GenerateSectionChildren. The subclass reads that state through the protected helpers
 * here. Those helpers build the section title border, the main-body paragraph style and a
 * one-image-per-row table. Because the state lives on the instance, GenerateSection must run
 * before any helper that reads ReportTemplateInfo or FlowDocumentColumnWidth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using vCloud.Windows.Helpers;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;

namespace vCloud.Windows.ReportTemplate.Converters
{
    /// <summary>
    /// Subclasses report their ReportSectionType so a lookup can pick them. They build their
    /// content only inside GenerateSectionChildren.
    /// </summary>
    public abstract class BaseReportSectionConverter
    {
        protected ReportViewModel ReportViewModel { get; private set; }
        protected ReportTemplateInfo ReportTemplateInfo { get; set; }
        protected double FlowDocumentColumnWidth { get; private set; }

        /// <summary>
        /// Assigns all three properties before calling GenerateSectionChildren, because subclasses
        /// read them while building. Each call overwrites the values left by the previous one.
        /// </summary>
        public Section GenerateSection(ReportSection reportSection, ReportViewModel reportViewModel,
            double flowDocumentColumnWidth, ReportTemplateInfo reportTemplateInfo)
        {
            ReportTemplateInfo = reportTemplateInfo;
            // For a non-custom template in English, the FontFamily entry of MainBodyStyles is
            // changed in place. The change therefore stays on the template object and also reaches
            // GetTitleTextStyle, which reads the same entry.
            if (!ReportTemplateInfo.IsCustom && TranslateHelper.CurrentLanguage == "English")
            {
                var fontFamily = reportTemplateInfo.MainBodyStyles.FirstOrDefault(s => s.Key == StyleTyle.FontFamily);
                if (fontFamily != null)
                {
                    fontFamily.Value = "Microsoft YaHei";
                }
            }
            FlowDocumentColumnWidth = flowDocumentColumnWidth;
            ReportViewModel = reportViewModel;

            return GenerateSectionChildren(reportSection);
        }

        public abstract ReportSectionType ReportSectionType { get; }

        protected abstract Section GenerateSectionChildren(ReportSection reportSection);

        /// <summary>
        /// An empty name still returns the styled border, so any background or separator line is
        /// drawn without text.
        /// </summary>
        protected Border GenerateSectionTitle(string sectionName, Thickness borderThickness)
        {
            var border = GenerateSectionTitleBorder(borderThickness);

            if (string.IsNullOrEmpty(sectionName))
            {
                return border;
            }

            var titleTextBlock = new TextBlock
            {
                Style = GetTitleTextStyle(),
                Text = TranslateHelper.Translate(sectionName)
            };

            border.Child = titleTextBlock;
            return border;
        }

        protected Border GenerateSectionTitleBorder(Thickness borderThickness)
        {
            return new Border
            {
                Style = GetHeaderBorderStyle(borderThickness)
            };
        }

        protected BlockUIContainer GenerateTitleBlockUIContainer(string sectionName, Thickness borderThickness)
        {
            var container = new BlockUIContainer();

            var border = GenerateSectionTitle(sectionName, borderThickness);

            container.Child = border;
            return container;
        }

        /// <summary>
        /// Each call builds a new Style from the template's current main-body items.
        /// </summary>
        protected Paragraph GenerateMainBodyParagraph()
        {
            var mainBodyStyle = GenerateStyle(ReportTemplateInfo.MainBodyStyles);
            return new Paragraph()
            {
                Style = mainBodyStyle
            };
        }

        /// <summary>
        /// Black border brush is always set, but thickness is added only when ShowSeparator is
        /// true. Without it the border keeps its default zero thickness and draws no line. The grey
        /// background appears only with ShowSectionTitleBackground. The 11.3 margin spaces the
        /// title above and below.
        /// </summary>
        private Style GetHeaderBorderStyle(Thickness borderThickness)
        {
            var borderStyle = new Style();
            if (ReportTemplateInfo.ShowSectionTitleBackground)
            {
                borderStyle.Setters.Add(new Setter(Border.BackgroundProperty,
                    new SolidColorBrush(Color.FromArgb(255, 184, 184, 184))));
            }

            borderStyle.Setters.Add(new Setter(Border.BorderBrushProperty,
                new SolidColorBrush(Color.FromArgb(255, 0, 0, 0))));
            if (ReportTemplateInfo.ShowSeparator)
            {
                borderStyle.Setters.Add(new Setter(Border.BorderThicknessProperty, borderThickness));
            }

            borderStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 11.3, 0, 11.3)));

            return borderStyle;
        }

        /// <summary>
        /// Adds one setter per recognised style item, in list order. Keys not handled in the switch
        /// are ignored.
        /// </summary>
        protected Style GenerateStyle(List<StyleItem> styleItems)
        {
            var style = new Style();
            styleItems.ForEach(i =>
            {
                switch (i.Key)
                {
                    case StyleTyle.FontFamily:
                        style.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new FontFamily(i.Value)));
                        break;
                    case StyleTyle.FontSize:
                        // An unparsable size leaves fontSize at 0, and that 0 is what the setter
                        // receives.
                        double.TryParse(i.Value, out var fontSize);
                        style.Setters.Add(new Setter(TextBlock.FontSizeProperty, fontSize));
                        break;
                    case StyleTyle.FontStyle:
                        style.Setters.Add(new Setter(TextBlock.FontStyleProperty, GetFontStyle(i.Value)));
                        break;
                    case StyleTyle.FontWeight:
                        style.Setters.Add(new Setter(TextBlock.FontWeightProperty, GetFontWeight(i.Value)));
                        break;
                    case StyleTyle.FontColor:
                        // The ?? falls back to black when the converter gives null.
                        var fontColor = ColorConverter.ConvertFromString(i.Value) ?? Colors.Black;
                        style.Setters.Add(new Setter(TextBlock.ForegroundProperty,
                            new SolidColorBrush((Color) fontColor)));
                        break;
                    case StyleTyle.Horization:
                        // A failed parse leaves the default enum value, Left; for the vertical
                        // case below it is Top.
                        Enum.TryParse(i.Value, out HorizontalAlignment horization);
                        style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, horization));
                        break;
                    case StyleTyle.Vertical:
                        Enum.TryParse(i.Value, out VerticalAlignment vertical);
                        style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, vertical));
                        break;
                }
            });

            return style;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. "italic" or any unknown text maps to Normal, as in
        /// GetFontWeight.
        /// </summary>
        private FontStyle GetFontStyle(string fontStyle)
        {
            switch (fontStyle)
            {
                case "Italic":
                    return FontStyles.Italic;
                case "Normal":
                    return FontStyles.Normal;
                case "Oblique":
                    return FontStyles.Oblique;
                default:
                    return FontStyles.Normal;
            }
        }

        private FontWeight GetFontWeight(string fontWeight)
        {
            switch (fontWeight)
            {
                case "Normal":
                    return FontWeights.Normal;
                case "Bold":
                    return FontWeights.Bold;
                case "Medium":
                    return FontWeights.Medium;
                case "ExtraBold":
                    return FontWeights.ExtraBold;
                case "Thin":
                    return FontWeights.Thin;
                default:
                    return FontWeights.Normal;
            }
        }

        /// <summary>
        /// Title text is fixed at size 19, normal weight, vertically centred. The bottom margin
        /// grows from 0 to 7.5 when the grey background is shown.
        /// </summary>
        private Style GetTitleTextStyle()
        {
            var titleTextStyle = new Style
            {
                Setters =
                {
                    new Setter(TextBlock.FontSizeProperty, 19.0),
                    new Setter(TextBlock.FontWeightProperty, FontWeights.Normal),
                    new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center)
                }
            };

            var marginBottom = new Thickness(0, 11, 0, 0);
            if (ReportTemplateInfo.ShowSectionTitleBackground)
            {
                marginBottom = new Thickness(0, 11, 0, 7.5);
            }

            titleTextStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, marginBottom));
            // First throws if MainBodyStyles has no FontFamily item, so every template used here
            // needs one.
            titleTextStyle.Setters.Add(new Setter(TextBlock.FontFamilyProperty,
                new FontFamily(ReportTemplateInfo.MainBodyStyles.First(i => i.Key == StyleTyle.FontFamily).Value)));

            return titleTextStyle;
        }

        /// <summary>
        /// Each image gets its own row and cell and is sized to the full column width. Uniform
        /// stretch keeps its aspect ratio, so the height follows. High-quality scaling is set per
        /// image.
        /// </summary>
        protected Table GenerateCommonImagesTable(List<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ImageInfo> images)
        {
            var imageTable = new Table();
            var rowGroup = new TableRowGroup();
            imageTable.RowGroups.Add(rowGroup);
            for (var i = 0; i < images.Count; i++)
            {
                var tableRow = new TableRow();
                rowGroup.Rows.Add(tableRow);

                var paragraph = new Paragraph();
                var image = new Image
                {
                    Stretch = Stretch.Uniform,
                    Width = FlowDocumentColumnWidth,
                    Source = BitmapSourceHelper.BytesToBitmapSource(images[i].ImageBuffer?.GetBytes())
                };
                RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                paragraph.Inlines.Add(image);
                tableRow.Cells.Add(new TableCell(paragraph));
            }

            return imageTable;
        }
    }
}
