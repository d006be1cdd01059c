/*
 * Supplies XAML with one shared DataTemplateSelector that picks a course item's template from its
 * view-model type, looking the template up by resource key from the container. UsCourseViewModel
 * and OtherCourseViewModel each map to their own key, and any other item throws.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    class CourseItemTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue call and then shared by every use of the extension.
        /// </summary>
        private static CourseItemTemplateSelector _courseItemTemplateSelector = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _courseItemTemplateSelector ?? (_courseItemTemplateSelector = new CourseItemTemplateSelector());
        }

        private class CourseItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is UsCourseViewModel)
                    {
                        return element.FindResource("UsCourseDataTemplate") as DataTemplate;
                    }

                    if (item is OtherCourseViewModel)
                    {
                        return element.FindResource("OtherCourseDataTemplate") as DataTemplate;
                    }
                }

                // Reached for any other item, a null item, or a container that is not a
                // FrameworkElement; a null item leaves the type blank in the message.
                throw new InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
