/*
 * Editor for a report title section. The constructor fills the style combo boxes with fixed option
 * strings and the installed font names. The target selector decides which part of the title
 * section view model the style panel edits, and the image button stores the path of a chosen logo
 * file.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// ReportTitleSectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class ReportTitleSectionControl : UserControl
    {
        public ReportTitleSectionControl()
        {
            InitializeComponent();
            InitializeStyleComboBox();
        }

        private void InitializeStyleComboBox()
        {
            // Adds the Source name of each system font family as a string item.
            foreach (var fontFamily in Fonts.SystemFontFamilies)
            {
                FontFamilyComboBox.Items.Add(fontFamily.Source);
            }

            // The options are plain strings, so each combo box's SelectedItem is text such as
            // "12pt" or "Bold", not a FontSize or FontWeight value.
            FontSizeComboBox.Items.Add("11pt");
            FontSizeComboBox.Items.Add("12pt");
            FontSizeComboBox.Items.Add("14pt");
            FontSizeComboBox.Items.Add("16pt");
            FontSizeComboBox.Items.Add("18pt");
            FontSizeComboBox.Items.Add("20pt");
            FontSizeComboBox.Items.Add("22pt");
            FontSizeComboBox.Items.Add("24pt");

            FontWeightComboBox.Items.Add("Normal");
            FontWeightComboBox.Items.Add("Bold");
            FontWeightComboBox.Items.Add("Thin");

            FontStyleComboBox.Items.Add("Normal");
            FontStyleComboBox.Items.Add("Italic");

            FontColorComboBox.Items.Add("Black");
            FontColorComboBox.Items.Add("Red");
            FontColorComboBox.Items.Add("SandyBrown");

            HorizontalAlignmentComboBox.Items.Add("Left");
            HorizontalAlignmentComboBox.Items.Add("Center");
            HorizontalAlignmentComboBox.Items.Add("Right");

            VerticalAlignmentComboBox.Items.Add("Top");
            VerticalAlignmentComboBox.Items.Add("Center");
            VerticalAlignmentComboBox.Items.Add("Bottom");
        }

        /// <summary>
        /// Reads SelectedTarget from the view model, not from the event arguments. A value outside
        /// the five listed names leaves the style panel on its previous DataContext.
        /// </summary>
        private void SelectedTargetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is TitleSectionViewModel viewModel)
            {
                switch (viewModel.SelectedTarget)
                {
                    case "ReportTitle":
                        StyleStackPanel.DataContext = viewModel.Title;
                        break;
                    case "SubTitle":
                        StyleStackPanel.DataContext = viewModel.SubTitle;
                        break;
                    case "OtherWords":
                        StyleStackPanel.DataContext = viewModel.OtherWords;
                        break;
                    case "MainBody":
                        StyleStackPanel.DataContext = viewModel.MainBody;
                        break;
                    case "Logo":
                        StyleStackPanel.DataContext = viewModel.Logo;
                        break;
                }
            }
        }

        /// <summary>
        /// Only the logo has a file chooser here. A confirmed pick stores the full file path in
        /// Logo.Value; a cancelled dialog, or a DataContext that is not a TitleSectionViewModel,
        /// changes nothing.
        /// </summary>
        private void OnChooseImageClick(object sender, RoutedEventArgs e)
        {
            var dia = new OpenFileDialog
            {
                Title = TranslateHelper.Translate("ChooseImages"),
                Filter = string.Format("{0}|*.bmp;*.jpg;*.png;*.jpeg", TranslateHelper.Translate("ImageMessage")),
                FilterIndex = 1,
                Multiselect = false
            };
            if (dia.ShowDialog() == true)
            {
                if (!(DataContext is TitleSectionViewModel titleSectionViewModel))
                    return;
                titleSectionViewModel.Logo.Value = dia.FileName;
            }
        }
    }
}
