/*
 * Gives every item container the same ExamPreviewsListBoxStyle resource, found through the
 * container's resource lookup; the item itself is not inspected. ProvideValue caches one selector
 * in a static field.
 */
using System;
using System.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(StyleSelector))]
    internal class ExamPreviewImageGroupContainerStyleSelectorExtension : MarkupExtension
    {
        private static ExamPreviewImageGroupContainerStyleSelector _imagesItemStyleSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _imagesItemStyleSelector ?? (_imagesItemStyleSelector = new ExamPreviewImageGroupContainerStyleSelector());
        }
        class ExamPreviewImageGroupContainerStyleSelector : StyleSelector
        {
            public override Style SelectStyle(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    return element.FindResource("ExamPreviewsListBoxStyle") as Style;
                }
                // Only a container that is not a FrameworkElement reaches this throw. The item's
                // type appears in the message to help diagnosis.
                throw new InvalidConstraintException($"Not find style for message  {item?.GetType()}");
            }
        }
    }
}
