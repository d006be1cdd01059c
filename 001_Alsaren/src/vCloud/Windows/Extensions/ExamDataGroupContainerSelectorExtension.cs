/*
 * Gives XAML one shared DataTemplateSelector for exam data group items, choosing between a visible
 * and a hidden group template from the view model's IsVisible flag. The selector is created on the
 * first ProvideValue call and kept in a static field.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ExamDataGroupContainerSelectorExtension : MarkupExtension
    {
        private static ExamDataGroupContainer _featureDataTemplateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new ExamDataGroupContainer());
        }

        private class ExamDataGroupContainer : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is ExamDataGroupViewModel viewModel)
                    {
                        // IsVisible is read once, when WPF asks for a template; this selector
                        // doesn't observe later changes to it.
                        if (viewModel.IsVisible)
                        {
                            return element.FindResource("ExamDataGroupTemplate") as DataTemplate;
                        }
                        else
                        {
                            return element.FindResource("ExamDataHiddenGroupTemplate") as DataTemplate;
                        }
                    }
                }

                // Any other item type, or a container that isn't a FrameworkElement, ends in this
                // exception rather than a null template.
                throw new InvalidConstraintException(string.Format("Not find template for {0}", item?.GetType()));
            }
        }
    }
}
