/*
 * Keeps five report title items (title, subtitle, other words, main body and logo) in step with
 * the ReportTitle section of a ReportTemplateInfo, in both directions. Edits flow outward: every
 * PropertyChanged from a subscribed item calls UpdateReportTemplateInfo, and UpdateTemplateInfo
 * writes each item's value and styles into the section's ReportTitels list and the template's
 * MainBodyStyles. Loading flows inward: Update swaps in a new template, rebuilds the main body
 * style and copies each stored title entry back into its item, or resets the item when its entry
 * is absent. Font sizes are stored as pixel strings and shown as point strings, and the two
 * converter methods translate between the two forms.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    internal class TitleSectionViewModel : SectionViewModelBase
    {
        private string _selectedTarget;

        public TitleItemViewModel Title { get; }

        public TitleItemViewModel SubTitle { get; }

        public TitleItemViewModel OtherWords { get; }

        public TitleItemViewModel MainBody { get; private set; }

        public TitleItemViewModel Logo { get; }

        /// <summary>
        /// Fixed list of the five item names offered for selection; its first entry, "ReportTitle",
        /// is the one chosen after construction and after every Update.
        /// </summary>
        public IEnumerable<string> TargetSelection { get; }

        public string SelectedTarget
        {
            get { return _selectedTarget; }
            set
            {
                // The equality check keeps a repeated assignment, such as the reset at the end of
                // Update, from raising a second PropertyChanged.
                if (_selectedTarget == value)
                    return;

                _selectedTarget = value;
                OnPropertyChanged(() => SelectedTarget);
            }
        }

        public TitleSectionViewModel(ReportTemplateInfo reportTemplateInfo) : base("Title", 0, reportTemplateInfo, ReportSectionType.ReportTitle)
        {
            TargetSelection = new List<string>()
            {
                "ReportTitle",
                "SubTitle",
                "OtherWords",
                "MainBody",
                "Logo"
            };

            // Arguments run value, font family, size, weight, style, colour, horizontal and
            // vertical alignment, then a flag that is true for Title and MainBody and false for
            // SubTitle, OtherWords and Logo.
            Title = new TitleItemViewModel(null, "SimSun", "20pt", "Bold", "Normal", "Black", "Center", "Center",true);
            SubTitle = new TitleItemViewModel(null, "SimSun", "16pt", "Normal", "Normal", "Black", "Center", "Center", false);
            OtherWords = new TitleItemViewModel(null, "KaiTi", "12pt", "Normal", "Normal", "Black", "Center", "Center", false);
           
            // The main body carries font settings only, so both alignments are null, and
            // CreateStylesForMainBody writes no alignment entries for it.
            MainBody = new TitleItemViewModel(null, "SimSun", "11pt", "Normal", "Normal", "Black", null, null, true);
            // This must run after MainBody is assigned, because it sets MainBody.FontFamily; Logo
            // is built afterwards and has no font, so the culture switch never touches it.
            UpdateFontFamilyByCulture();
            // The logo starts out pointing at DefaultLogo.png inside the platform manager's
            // default template folder, which is fetched through AppManager when the object is
            // constructed.
            var defaultLogoPath = Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().DefaultReportTemplateFolder, "DefaultLogo.png");


            Logo = new TitleItemViewModel(defaultLogoPath, null, null, null, null, null, "Left", "Center", false);

            SelectedTarget = TargetSelection.FirstOrDefault();

            // Handlers are attached only after the defaults and culture fonts are in place, so the
            // setup above raises no template updates; the single explicit UpdateTemplateInfo call
            // below then writes the starting state once.
            Title.PropertyChanged += OnTitleItemPropertyChanged;
            SubTitle.PropertyChanged += OnTitleItemPropertyChanged;
            OtherWords.PropertyChanged += OnTitleItemPropertyChanged;
            MainBody.PropertyChanged += OnTitleItemPropertyChanged;
            Logo.PropertyChanged += OnTitleItemPropertyChanged;

            UpdateTemplateInfo();
        }

        /// <summary>
        /// 如果系统是英语则字体替换为Microsoft YaHei
        /// </summary>
        private void UpdateFontFamilyByCulture()
        {
            if (Alsaren.IUS.Common.Utilities.TranslateHelper.CurrentLanguage == "English")
            {
                MainBody.FontFamily = "Microsoft YaHei";
                Title.FontFamily = "Microsoft YaHei";
                SubTitle.FontFamily = "Microsoft YaHei";
                OtherWords.FontFamily = "Microsoft YaHei";
            }
        }

        /// <summary>
        /// Any property change on any item, whatever its name, triggers a template refresh through
        /// the inherited UpdateReportTemplateInfo.
        /// </summary>
        private void OnTitleItemPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateReportTemplateInfo();
        }

        /// <summary>
        /// Pushes the current item state into the template; main body styles are written even when
        /// the template has no ReportTitle section, while the title entries are written only when
        /// one exists.
        /// </summary>
        protected override void UpdateTemplateInfo()
        {
            var reportTitleSection = ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.ReportTitle) as ReportTitleSection;
            ReportTemplateInfo.MainBodyStyles = CreateStylesForMainBody(MainBody);
            if (reportTitleSection != null)
            {
                // The Title entry is always kept: it is created at Index 0 if missing and then
                // overwritten, whatever the value of Title.IsEnabled.
                var reportTitleInfo = reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.Title);
                if (reportTitleInfo == null)
                {
                    reportTitleInfo = new ReportTitleInfo()
                    {
                        Index = 0,
                        DisplayType = DisplayType.Text,
                        ReportTitleType = ReportTitleType.Title
                    };
                    reportTitleSection.ReportTitels.Add(reportTitleInfo);
                }
                reportTitleInfo.Value = Title.Value;
                reportTitleInfo.Styles = CreateStyles(Title);

                // Optional entries follow their item's IsEnabled flag: enabled means find or
                // create the entry and overwrite it, disabled means remove every entry of that
                // type, so toggling an item off and on rebuilds its entry from the item.
                if (SubTitle.IsEnabled)
                {
                    // New entries get fixed indexes: SubTitle 1, OtherWords 2, Logo 3; an existing
                    // entry keeps whatever Index it already had.
                    var subTitleReportTitleInfo = reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.SubTitle);
                    if (subTitleReportTitleInfo == null)
                    {
                        subTitleReportTitleInfo = new ReportTitleInfo()
                        {
                            Index = 1,
                            DisplayType = DisplayType.Text,
                            ReportTitleType = ReportTitleType.SubTitle
                        };
                        reportTitleSection.ReportTitels.Add(subTitleReportTitleInfo);
                    }
                    subTitleReportTitleInfo.Value = SubTitle.Value;
                    subTitleReportTitleInfo.Styles = CreateStyles(SubTitle);
                }
                else
                {
                    reportTitleSection.ReportTitels.RemoveAll(t => t.ReportTitleType == ReportTitleType.SubTitle);
                }


                if (OtherWords.IsEnabled)
                {
                    var otherWordsReportTitleInfo = reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.OtherWords);
                    if (otherWordsReportTitleInfo == null)
                    {
                        otherWordsReportTitleInfo = new ReportTitleInfo()
                        {
                            Index = 2,
                            DisplayType = DisplayType.Text,
                            ReportTitleType = ReportTitleType.OtherWords
                        };
                        reportTitleSection.ReportTitels.Add(otherWordsReportTitleInfo);
                    }
                    otherWordsReportTitleInfo.Value = OtherWords.Value;
                    otherWordsReportTitleInfo.Styles = CreateStyles(OtherWords);
                }
                else
                {
                    reportTitleSection.ReportTitels.RemoveAll(t => t.ReportTitleType == ReportTitleType.OtherWords);
                }


                if (Logo.IsEnabled)
                {
                    // The logo entry is marked DisplayType.Image, its Value holds the image path,
                    // and it stores only the two alignment styles because it has no font.
                    var logoReportTitleInfo = reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.Logo);
                    if (logoReportTitleInfo == null)
                    {
                        logoReportTitleInfo = new ReportTitleInfo()
                        {
                            Index = 3,
                            DisplayType = DisplayType.Image,
                            ReportTitleType = ReportTitleType.Logo
                        };
                        reportTitleSection.ReportTitels.Add(logoReportTitleInfo);
                    }
                    logoReportTitleInfo.Value = Logo.Value;
                    logoReportTitleInfo.Styles = CreateStylesForLogo(Logo);
                }
                else
                {
                    reportTitleSection.ReportTitels.RemoveAll(t => t.ReportTitleType == ReportTitleType.Logo);
                }

            }
        }

        private void UpdateMainBodyStyle()
        {
            // A template with no body styles resets MainBody to the defaults, and the
            // defaults are written back. The same instance is kept, so its PropertyChanged
            // handler stays attached.
            if (ReportTemplateInfo.MainBodyStyles == null)
            {
                MainBody.UpdateProperties(null, "SimSun", "11pt", "Normal", "Normal", "Black", null, null, true);
                UpdateFontFamilyByCulture();
                ReportTemplateInfo.MainBodyStyles = CreateStylesForMainBody(MainBody);
            }
            else
            {
                var fontFamilyStyleItem = ReportTemplateInfo.MainBodyStyles.FirstOrDefault(s => s.Key == StyleTyle.FontFamily);
                var fontSizeStyleItem = ReportTemplateInfo.MainBodyStyles.FirstOrDefault(s => s.Key == StyleTyle.FontSize);
                var fontStyleStyleItem = ReportTemplateInfo.MainBodyStyles.FirstOrDefault(s => s.Key == StyleTyle.FontStyle);
                var fontWerghtStyleItem = ReportTemplateInfo.MainBodyStyles.FirstOrDefault(s => s.Key == StyleTyle.FontWeight);
                var fontColorStyleItem = ReportTemplateInfo.MainBodyStyles.FirstOrDefault(s => s.Key == StyleTyle.FontColor);
                MainBody.UpdateProperties(null, fontFamilyStyleItem?.Value, FontSizeConverterBack(fontSizeStyleItem?.Value), fontWerghtStyleItem?.Value,
                    fontStyleStyleItem?.Value, fontColorStyleItem?.Value, null, null,true);

                if (!ReportTemplateInfo.IsCustom)
                {
                    UpdateFontFamilyByCulture();
                }
            }
        }
        
        /// <summary>
        /// Reloads every item from a different template. IsReportTemplateInfoUpdated stays true for
        /// the whole reload, so the PropertyChanged events raised while items are overwritten
        /// happen while it is set.
        /// </summary>
        public override void Update(ReportTemplateInfo reportTemplateInfo)
        {
            IsReportTemplateInfoUpdated = true;
            ReportTemplateInfo = reportTemplateInfo;
            // Main body styles are read first, and when they are missing they are rebuilt and
            // written into the new template.
            UpdateMainBodyStyle();

            var reportTitleSection = ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.ReportTitle) as ReportTitleSection;
            // Without a ReportTitle section the four title items keep their current values; only
            // the main body and the selection are refreshed.
            if (reportTitleSection != null)
            {

                var reportTitleInfo = reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.Title);
                UpdateByReportTemplateInfo(reportTitleInfo, Title);
                var subTitleReportTitleInfo = reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.SubTitle);
                UpdateByReportTemplateInfo(subTitleReportTitleInfo, SubTitle);
                var otherWordsReportTitleInfo = reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.OtherWords);
                UpdateByReportTemplateInfo(otherWordsReportTitleInfo, OtherWords);
                var logoReportTitleInfo = reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.Logo);
                UpdateByReportTemplateInfo(logoReportTitleInfo, Logo);
            }
            // Selection goes back to the first target after a load, before the flag is cleared.
            SelectedTarget = TargetSelection.FirstOrDefault();
            IsReportTemplateInfoUpdated = false;
        }

        public override void Dispose()
        {
            base.Dispose();

            Title.PropertyChanged -= OnTitleItemPropertyChanged;
            SubTitle.PropertyChanged -= OnTitleItemPropertyChanged;
            OtherWords.PropertyChanged -= OnTitleItemPropertyChanged;
            Logo.PropertyChanged -= OnTitleItemPropertyChanged;
        }

        /// <summary>
        /// Copies one stored title entry into its item. A missing entry resets the item with
        /// SetToDefaultValue, which is how a template without a subtitle, other words or logo
        /// clears those items.
        /// </summary>
        private void UpdateByReportTemplateInfo(ReportTitleInfo reportTitleInfo, TitleItemViewModel titleItemViewModel)
        {
            if (reportTitleInfo == null)
            {
                titleItemViewModel.SetToDefaultValue();
                return;
            }

            titleItemViewModel.Value = reportTitleInfo.Value;
            
            // Each style is looked up by key; a missing key yields null, and for font size that
            // null becomes "14pt" through FontSizeConverterBack.
            var fontFamilyStyleItem = reportTitleInfo.Styles.FirstOrDefault(s => s.Key == StyleTyle.FontFamily);
            var fontSizeStyleItem = reportTitleInfo.Styles.FirstOrDefault(s => s.Key == StyleTyle.FontSize);
            var fontStyleStyleItem = reportTitleInfo.Styles.FirstOrDefault(s => s.Key == StyleTyle.FontStyle);
            var fontWerghtStyleItem = reportTitleInfo.Styles.FirstOrDefault(s => s.Key == StyleTyle.FontWeight);
            var fontColorStyleItem = reportTitleInfo.Styles.FirstOrDefault(s => s.Key == StyleTyle.FontColor);
            var verticalAlignmentStyleItem = reportTitleInfo.Styles.FirstOrDefault(s => s.Key == StyleTyle.Vertical);
            var horizontalAlignmentStyleItem = reportTitleInfo.Styles.FirstOrDefault(s => s.Key == StyleTyle.Horization);

            // The final argument is true for every entry found in the template, whereas the
            // constructor passes false for SubTitle, OtherWords and Logo; the value is passed
            // again here even though it was assigned just above.
            titleItemViewModel.UpdateProperties(reportTitleInfo.Value, fontFamilyStyleItem?.Value, FontSizeConverterBack(fontSizeStyleItem?.Value), fontWerghtStyleItem?.Value,
                fontStyleStyleItem?.Value, fontColorStyleItem?.Value, horizontalAlignmentStyleItem?.Value, verticalAlignmentStyleItem?.Value,true);
        }

        /// <summary>
        /// Builds the seven style entries for a text title: five font keys plus horizontal and
        /// vertical alignment, with the font size converted from points to pixels.
        /// </summary>
        private List<StyleItem> CreateStyles(TitleItemViewModel titleItemViewModel)
        {
            return new List<StyleItem>()
            {
                new StyleItem(){ Key = StyleTyle.FontFamily, Value = titleItemViewModel.FontFamily},
                new StyleItem(){ Key = StyleTyle.FontSize, Value = FontSizeConverter(titleItemViewModel.FontSize)},
                new StyleItem(){ Key = StyleTyle.FontStyle, Value = titleItemViewModel.FontStyle},
                new StyleItem(){ Key = StyleTyle.FontWeight, Value = titleItemViewModel.FontWeight},
                new StyleItem(){ Key = StyleTyle.FontColor, Value = titleItemViewModel.FontColor},
                new StyleItem(){ Key = StyleTyle.Horization, Value = titleItemViewModel.HorizontalAlignment},
                new StyleItem(){ Key = StyleTyle.Vertical, Value = titleItemViewModel.VerticalAlignment},
            };
        }

        /// <summary>
        /// Same as CreateStyles without the alignment keys, because the main body has none.
        /// </summary>
        private List<StyleItem> CreateStylesForMainBody(TitleItemViewModel titleItemViewModel)
        {
            return new List<StyleItem>()
            {
                new StyleItem(){ Key = StyleTyle.FontFamily, Value = titleItemViewModel.FontFamily},
                new StyleItem(){ Key = StyleTyle.FontSize, Value = FontSizeConverter(titleItemViewModel.FontSize)},
                new StyleItem(){ Key = StyleTyle.FontStyle, Value = titleItemViewModel.FontStyle},
                new StyleItem(){ Key = StyleTyle.FontWeight, Value = titleItemViewModel.FontWeight},
                new StyleItem(){ Key = StyleTyle.FontColor, Value = titleItemViewModel.FontColor},
            };
        }

        /// <summary>
        /// Converts a point size to its pixel string at 96 pixels per inch, that is points times
        /// 4/3, rounded to three decimals: 11pt gives 11 × 4/3 = 14.667 and 20pt gives 26.667.
        /// </summary>
        private string FontSizeConverter(string fontSize)
        {
            switch (fontSize)
            {
                case "10.5pt":
                    return "14";
                case "11pt":
                    return "14.667";
                case "12pt":
                    return "16";
                case "14pt":
                    return "18.667";
                case "16pt":
                    return "21.333";
                case "18pt":
                    return "24";
                case "20pt":
                    return "26.667";
                case "22pt":
                    return "29.333";
                case "24pt":
                    return "32";
                // Any size not listed, null included, is stored as 18.667, the pixel value for
                // 14pt; a "13pt" item is therefore saved as 18.667 and comes back as 14pt.
                default:
                    return "18.667";
            }
        }

        /// <summary>
        /// Inverse of FontSizeConverter, matching the exact strings it produces: "26.667" returns
        /// "20pt", so listed sizes survive a save and reload unchanged.
        /// </summary>
        private string FontSizeConverterBack(string fontSize)
        {
            switch (fontSize)
            {
                case "14":
                    return "10.5pt";
                case "14.667":
                    return "11pt";
                case "16":
                    return "12pt";
                case "18.667":
                    return "14pt";
                case "21.333":
                    return "16pt";
                case "24":
                    return "18pt";
                case "26.667":
                    return "20pt";
                case "29.333":
                    return "22pt";
                case "32":
                    return "24pt";
                // An unknown or null pixel string falls back to "14pt", matching the 18.667
                // default on the way out.
                default:
                    return "14pt";
            }
        }

        /// <summary>
        /// Logo styles hold only the two alignment keys, with horizontal stored before vertical as
        /// in CreateStyles.
        /// </summary>
        private List<StyleItem> CreateStylesForLogo(TitleItemViewModel titleItemViewModel)
        {
            return new List<StyleItem>()
            {
                new StyleItem(){ Key = StyleTyle.Horization, Value = titleItemViewModel.HorizontalAlignment},
                new StyleItem(){ Key = StyleTyle.Vertical, Value = titleItemViewModel.VerticalAlignment},
            };
        }
    }
}
