/*
 * Chooses between a video template and an image template for exam media items, with ProvideValue
 * caching one selector in a static field. Only a SubjectImageViewMode item with IsVideo set gets
 * ExamVideoDataTemplate. Every other item, including other types and null, gets
 * ExamImageDataTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ExamImageDataTemplateSelectorExtension : MarkupExtension
    {
        private static ExamImageDataTemplateSelectorSelector _selector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _selector ?? (_selector = new ExamImageDataTemplateSelectorSelector());
        }
        class ExamImageDataTemplateSelectorSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if(item is SubjectImageViewMode itemImage)
                    {
                        if (itemImage.IsVideo)
                        {
                            return element.FindResource("ExamVideoDataTemplate") as DataTemplate;
                        }
                        return element.FindResource("ExamImageDataTemplate") as DataTemplate;
                    }
                    return element.FindResource("ExamImageDataTemplate") as DataTemplate;
                }
                // A container that is not a FrameworkElement gets a new, empty DataTemplate rather
                // than null or an exception.
                return new DataTemplate();
            }
        }
    }
}
