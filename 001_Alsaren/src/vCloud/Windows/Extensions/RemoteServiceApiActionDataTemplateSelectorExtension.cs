/*
 * Selects the data template for a remote service API action from the runtime type of
 * ApiInfoViewModel.ActionViewModel. For toggle and rotary actions it also checks whether the item
 * has a TabControl ancestor. The constants are the resource keys of the seven templates, looked up
 * from the container, and anything unmatched yields null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels.Actions;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class RemoteServiceApiActionDataTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// DataTemplates must be declared under exactly these keys, because FindResource throws
        /// when a key is missing.
        /// </summary>
        public const string ClickActionDatatemplate = "RemoteService.ClickActionDatatemplate";
        public const string ToggleActionDatatemplate = "RemoteService.ToggleActionDatatemplate";
        public const string ModeToggleActionDatatemplate = "RemoteService.ModeToggleActionDatatemplate";
        public const string UpdownActionDatatemplate = "RemoteService.UpdownActionDatatemplate";
        public const string RotaryActionDatatemplate = "RemoteService.RotaryActionDatatemplate";
        public const string ModeRotaryActionDatatemplate = "RemoteService.ModeRotaryActionDatatemplate";
        public const string ChoiceActionDatatemplate = "RemoteService.ChoiceActionDatatemplate";

        /// <summary>
        /// This is an instance field, so each XAML use of this extension builds its own selector.
        /// </summary>
        private ApiActionDataTemplateSelector _featureDatatemplateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDatatemplateSelector ?? (_featureDatatemplateSelector = new ApiActionDataTemplateSelector());
        }

        private class ApiActionDataTemplateSelector : DataTemplateSelector
        {
            
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                    if (item is ApiInfoViewModel model)
                    {
                        // Looked up once per call, before the action type is checked, even for
                        // actions that ignore it. A null result selects the Mode variants of the
                        // toggle and rotary templates.
                        var tab = element.FindVisualParent<TabControl>();
                        // Checks run in order, so an action that is an instance of more than one
                        // of these types gets the first matching branch's template.
                        if (model.ActionViewModel is ClickActionViewModel)
                            return element.FindResource(ClickActionDatatemplate) as DataTemplate;
                        else if (model.ActionViewModel is ToggleActionViewModel)
                            return tab == null ? element.FindResource(ModeToggleActionDatatemplate) as DataTemplate : element.FindResource(ToggleActionDatatemplate) as DataTemplate;
                        else if (model.ActionViewModel is UpdownActionViewModel)
                            return element.FindResource(UpdownActionDatatemplate) as DataTemplate;
                        else if (model.ActionViewModel is RotaryActionViewModel)
                            return tab == null ? element.FindResource(ModeRotaryActionDatatemplate) as DataTemplate : element.FindResource(RotaryActionDatatemplate) as DataTemplate;
                        else if (model.ActionViewModel is ChoicesActionViewModel)
                            return element.FindResource(ChoiceActionDatatemplate) as DataTemplate;
                    }

                // Null comes back for a container that is not a FrameworkElement, an item that is
                // not an ApiInfoViewModel, or an unlisted action type, and WPF then presents the
                // item with no template selected.
                return null;
            }
        }
    }
}
