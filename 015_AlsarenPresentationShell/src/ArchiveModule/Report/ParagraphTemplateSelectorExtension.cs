/*
 * Supplies, through XAML, a template selector that picks the edit template for a report paragraph
 * from the type of its view model. It looks the template up by resource key from the item's
 * container. One selector instance is cached statically and shared by every usage. Items it does
 * not recognise, and containers that are not FrameworkElements, get an empty template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.View.WorkSheets;
using Alsaren.Mode.Interfaces;

namespace Alsaren.Presentation.Shell.ArchiveModule.Report
{
    [MarkupExtensionReturnType(typeof (DataTemplateSelector))]
    public class ParagraphTemplateSelectorExtension : MarkupExtension
    {
        private static ParagraphTemplateSelector _templateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new ParagraphTemplateSelector());
        }

        #region [ Template Selector ]

        private class ParagraphTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Shared fallback returned instead of null when no type test matches.
            /// </summary>
            private static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                DataTemplate t = Empty;
                FrameworkElement element = container as FrameworkElement;
                if (element != null)
                {
                    // Tests run in order and the first match wins, so an item matching several
                    // tests gets the earliest template.
                    if (item is ParagraphNameVM)
                    {
                        // FindResource searches upward from the container and throws if the key is
                        // absent; the as cast yields null if the resource found is not a
                        // DataTemplate.
                        t = element.FindResource("Report.ParagraphTemplate.Edit.Name") as DataTemplate;
                    }
                    else if (item is ParagraphStringVM)
                    {
                        t = element.FindResource("Report.ParagraphTemplate.Edit.String") as DataTemplate;
                    }
                    else if (item is ParagraphVM<DateTime>)
                    {
                        t = element.FindResource("Report.ParagraphTemplate.Edit.DateTime") as DataTemplate;
                    }
                    else if (item is ParagraphVM<GenderType>)
                    {
                        t = element.FindResource("Report.ParagraphTemplate.Edit.GenderType") as DataTemplate;
                    }
                    else if (item is ParagraphAgeVM)
                    {
                        t = element.FindResource("Report.ParagraphTemplate.Edit.Age") as DataTemplate;
                    }
                    else if (item is ParagraphVM<SpeciesType>)
                    {
                        t = element.FindResource("Report.ParagraphTemplate.Edit.SpeciesType") as DataTemplate;
                    }

                }

                return t;
            }

        }
        #endregion

    }
}
