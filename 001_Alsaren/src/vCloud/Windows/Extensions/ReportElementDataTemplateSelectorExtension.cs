/*
 * Picks the DataTemplate for each element of a report template, such as paragraphs, tables,
 * spacing, static text, input fields, single and multiple choice lists, images, lines and date
 * pickers. A single selector is created on the first ProvideValue and kept in a static field for
 * all XAML uses. The item's type is tested in a fixed order, and the first match names the
 * resource key, which is looked up from the container. Unlike the chat selector, unknown items and
 * containers that are not FrameworkElement do not throw; they get an empty DataTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ReportElementDataTemplateSelectorExtension : MarkupExtension
    {
        private static ReportElementDataTemplateSelector _selector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _selector ?? (_selector = new ReportElementDataTemplateSelector());
        }

        private class ReportElementDataTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // Resource lookup needs a FrameworkElement, so for any other container every check
                // is skipped.
                if (container is FrameworkElement frameworkElement)
                {
                    //段落
                    if (item is ParagraphViewModel)
                    {
                        // FindResource throws if the key is missing from both the element's
                        // resources and the application's. A resource of another type gives null
                        // through the as cast.
                        return frameworkElement.FindResource("ParagraphDataTemplate") as DataTemplate;
                    }

                    //表格
                    if (item is GridViewModel)
                    {
                        // Grid view models are shown with the key TableDataTemplate, not a key
                        // built from their class name.
                        return frameworkElement.FindResource("TableDataTemplate") as DataTemplate;
                    }

                    //空隙
                    if (item is SpaceViewModel)
                    {
                        return frameworkElement.FindResource("SpaceDataTemplate") as DataTemplate;
                    }

                    //静态文本
                    if (item is StaticTextViewModel)
                    {
                        return frameworkElement.FindResource("StaticTextDataTemplate") as DataTemplate;
                    }

                    //会诊报告总结
                    if (item is TermTextViewModel)
                    {
                        // Term text view models use the report summary template, so the key name
                        // differs from the view model name.
                        return frameworkElement.FindResource("ReportSummaryDataTemplate") as DataTemplate;
                    }

                    //远程患者报告
                    if (item is RemotePatientPresentationTextViewModel)
                    {
                        return frameworkElement.FindResource("RemotePatientPresentationTextDataTemplate") as DataTemplate;
                    }

                    //文本
                    if (item is InputTextViewModel)
                    {
                        return frameworkElement.FindResource("InputTextDataTemplate") as DataTemplate;
                    }

                    //单选
                    if (item is SingleSelectedViewModel)
                    {
                        return frameworkElement.FindResource("SingleSelectedDataTemplate") as DataTemplate;
                    }

                    // Order matters only where one of these view model types derives from another,
                    // since the earlier check would then win.
                    if (item is SingleSelectedVerticalViewModel)
                    {
                        return frameworkElement.FindResource("SingleSelectedVerticalDataTemplate") as DataTemplate;
                    }

                    //多选
                    if (item is MultiSelectedViewModel)
                    {
                        return frameworkElement.FindResource("MultiSelectedDataTemplate") as DataTemplate;
                    }

                    if (item is MultiSelectedVerticalViewModel)
                    {
                        return frameworkElement.FindResource("MultiSelectedVerticalDataTemplate") as DataTemplate;
                    }

                    //静态图片
                    if (item is StaticImageViewModel)
                    {
                        return frameworkElement.FindResource("StaticImageDataTemplate") as DataTemplate;
                    }

                    //图片
                    if (item is InputImageViewModel)
                    {
                        return frameworkElement.FindResource("InputImageDataTemplate") as DataTemplate;
                    }

                    //图片列表
                    if (item is InputImageListViewModel)
                    {
                        // Image list view models map to ImageListDataTemplate.
                        return frameworkElement.FindResource("ImageListDataTemplate") as DataTemplate;
                    }

                    // 分割线
                    if (item is LineViewModel)
                    {
                        return frameworkElement.FindResource("LineDataTemplate") as DataTemplate;
                    }

                    // 时间选择器
                    if (item is DateTimeViewModel)
                    {
                        return frameworkElement.FindResource("DateTimeDataTemplate") as DataTemplate;
                    }

                }
                // An empty template renders nothing, so an unrecognised element or a null item
                // leaves a blank slot instead of stopping rendering.
                return new DataTemplate();
            }
        }
    }
}
