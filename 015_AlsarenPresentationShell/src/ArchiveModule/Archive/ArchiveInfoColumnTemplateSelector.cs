/*
 * Chooses the data template for archive info columns from the product scene-mode setting. The
 * markup extension gives XAML one static selector instance. That instance is created on first use
 * and shared by every later use. The selector re-reads the setting on each call and looks the
 * template key up from the container's resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.ArchiveModule.Archive
{
    [MarkupExtensionReturnType(typeof (DataTemplateSelector))]
    public class ArchiveInfoColumnDataTemplateSelectorExtension : MarkupExtension
    {
        private static ArchiveInfoColumnDataTemplateSelector _templateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new ArchiveInfoColumnDataTemplateSelector());
        }
    }

    public class ArchiveInfoColumnDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
               // Mode 0 picks the default template and mode 1 the vet template. Any other value,
               // or a container that is not a FrameworkElement, yields null.
               var sceneMode=ResourceManager.GetValue("Product-GeneralSpecification","ApplicableSceneMode",0);
                if (sceneMode==0)
                {
                  return element.FindResource("DefaultArchiveColumnDataTemplate") as DataTemplate;
                }
                if (sceneMode==1)
                {
                    return element.FindResource("VetArchiveColumnDataTemplate") as DataTemplate;
                }
            }

            return null;
        }
    }
}
