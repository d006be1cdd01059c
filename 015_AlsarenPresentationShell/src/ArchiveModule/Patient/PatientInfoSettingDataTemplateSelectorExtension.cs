/*
 * Chooses which patient-info settings template a control shows, through one shared selector handed
 * out by a markup extension. The selector starts from the "ApplicableSceneMode" setting and lets a
 * PatientInfo item's own SceneMode override it. Mode 1 picks "VetPatientInfoSettingDataTemplate",
 * mode 0 picks "DefaultPatientInfoSettingDataTemplate", and any other mode gets an empty template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Infrastructure;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class PatientInfoSettingDataTemplateSelectorExtension : MarkupExtension
    {
        private static PatientInfoSettingDataTemplateSelector _templateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new PatientInfoSettingDataTemplateSelector());
        }
    }

    public class PatientInfoSettingDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Shared fallback returned when no mode matches or the container is not a
        /// FrameworkElement, so that path never returns null.
        /// </summary>
        private static readonly DataTemplate Empty = new DataTemplate();
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate selectedTemplate = Empty;
            var element = container as FrameworkElement;
            if (element != null)
            {
                var mode = ResourceManager.GetValue("Product-GeneralSpecification", "ApplicableSceneMode", 0);

                var patientInfo = item as PatientInfo;
                if (patientInfo != null)
                {
                    mode = patientInfo.SceneMode;
                }

                if (mode == 1)
                {
                    // FindResource searches upward from the container and throws if the key is not
                    // found. A resource of another type becomes null through the as cast.
                    selectedTemplate = element.FindResource("VetPatientInfoSettingDataTemplate") as DataTemplate;
                }
                else if (mode == 0)
                {
                    selectedTemplate = element.FindResource("DefaultPatientInfoSettingDataTemplate") as DataTemplate;
                }
            }

            return selectedTemplate;
        }
    }
}
