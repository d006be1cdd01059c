/*
 * A XAML markup extension that always returns one lazily created DataTemplateSelector per thread.
 * That selector asks the render service's adorner factory for a resource key for the item's
 * adorner, then looks up that key as a DataTemplate in the container's resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Infrastructure;
using IServiceProvider = System.IServiceProvider;
using Alsaren.Modules.RenderModule.View.Adorners;

namespace Alsaren.Modules.RenderModule.View.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class AdornerTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// ThreadStatic gives each thread its own field, so every thread that evaluates the
        /// extension builds its own selector on first access.
        /// </summary>
        [ThreadStatic]
        static DataTemplateSelector _selector;

        public static DataTemplateSelector Selector
        {
            get { return _selector ?? (_selector = new AdornerTemplateSelector()); }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Selector;
        }

        class AdornerTemplateSelector : DataTemplateSelector
        {
            IAdornerFactory _adornerFactory;

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // The factory is fetched from the service manager on the first SelectTemplate
                // call, not at construction, and then cached for later calls.
                if(_adornerFactory == null)
                {
                    _adornerFactory = ServiceManager.Instance.GetService<IRenderService>().AdornerFactory;
                }

                FrameworkElement containerElement = container as FrameworkElement;
                IAdornerViewModel adornerElement = item as IAdornerViewModel;
                // If the container is not a FrameworkElement or the item is not an
                // IAdornerViewModel, the method returns null.
                if(containerElement != null && adornerElement != null)
                {
                    string key = _adornerFactory.SelectTemplate(adornerElement.Adorner);

                    // FindResource searches upward from the container and throws if the key is not
                    // found. The as-cast yields null when the resource is not a DataTemplate.
                    return containerElement.FindResource(key) as DataTemplate;
                }
                return null;
            }
        }
    }
}
