/*
 * Picks a data template for list box items from the item's runtime type, covering courses, video
 * infos and ShowVideoInfo entries, and looks each template up by key in the container's resources.
 * ProvideValue hands out one static selector made on first use.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ListBoxItemTemplateSelectorExtension : MarkupExtension
    {
        private static ListBoxItemTemplateSelector _selector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _selector ?? (_selector = new ListBoxItemTemplateSelector());
        }

        /// <summary>
        /// 课程选择器
        /// </summary>
        private class ListBoxItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var itemContainer = container as FrameworkElement;

                if (itemContainer != null)
                    switch (item)
                    {
                        // This is a type pattern, so any subclass of AbstractCourseViewModel also
                        // gets CourseDataTemplate.
                        case AbstractCourseViewModel _:
                            return itemContainer.FindResource("CourseDataTemplate") as DataTemplate;

                        case VideoInfoViewModel _:
                            return itemContainer.FindResource("VideoInfoDataTemplate") as DataTemplate;
                        case ShowVideoInfo _:
                            return itemContainer.FindResource("RegulationTrainingTemplate") as DataTemplate;
                        default:
                            // Unlisted types and null throw rather than falling back to the
                            // default item display.
                            throw new InvalidConstraintException($"Not find template for {item?.GetType()}");
                    }

                // A container that is not a FrameworkElement cannot look up resources, so it
                // throws too.
                throw new InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
