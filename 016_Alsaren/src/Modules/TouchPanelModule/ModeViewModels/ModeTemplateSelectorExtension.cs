/*
 * Supplies a XAML markup extension that returns a template selector for mode view models. The
 * selector checks the item's runtime type and looks up the matching named DataTemplate from the
 * container's resources. One selector instance is cached per thread and returned each time the
 * extension is used on that thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Presentation.ViewModels.TouchPanel.ModeViewModels.Providers;

namespace Alsaren.Modules.TouchPanelModule.ModeViewModels
{
    /// <summary>
    /// can't use singleton to get rid of _moderTemplateSelector because
    /// the selector template selector may be singleton, or used in different dispatcher
    /// </summary>
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ModeTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Because the field is ThreadStatic, each thread starts with null, so every UI thread
        /// builds and keeps its own selector, and all uses on one thread share it.
        /// </summary>
        [ThreadStatic]
        private static ModeTemplateSelector _modeTemplateSelector;

        public ModeTemplateSelectorExtension()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The selector is created on the first call on a thread and then reused.
            return _modeTemplateSelector ?? (_modeTemplateSelector = new ModeTemplateSelector());
        }

        private class ModeTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// This returns null when the container is not a FrameworkElement, when the item is not
            /// a ModeViewModelBase, or when its type matches none of the checks. The checks run in
            /// order, so a subclass of an earlier listed type gets that earlier template.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                FrameworkElement element = container as FrameworkElement;
                if (element != null)
                {
                    if (item is ModeViewModelBase)
                    {
                        if (item is TissueViewModel)
                        {
                            // FindResource searches upward from the container through the resource
                            // tree and throws if no resource has the key.
                            return element.FindResource("TissueModeTemplate") as DataTemplate;
                        }
                        else if (item is FlowViewModel)
                        {
                            return element.FindResource("FlowModeTemplate") as DataTemplate;
                        }
                        else if (item is DopplerViewModel)
                        {
                            return element.FindResource("DopplerModeTemplate") as DataTemplate;
                        }
                        else if (item is MModeViewModel)
                        {
                            return element.FindResource("MModeTemplate") as DataTemplate;
                        }
                        else if (item is PWVViewModel)
                        {
                            return element.FindResource("PWVModeTemplate") as DataTemplate;
                        }
                        else if (item is Modules.TouchPanelModule.EI.EIModeViewModel)
                        {
                            throw new ArgumentException("TODO Sam");
                        }
                    }
                }

                return null;
            }
        }
    }
}
