/*
 * Provides one shared DataTemplateSelector that picks the content template for tab items across
 * the application's pages, from exam data and reports to account, registration, password recovery,
 * settings, statistics and diagnosis tabs. ProvideValue creates the private selector once and
 * keeps it in a static field. SelectTemplate matches the item's runtime type against a fixed list
 * and looks the resulting key up from the container. An item type missing from the list makes
 * template selection throw, so each new tab view model needs its own branch and resource key.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RecoverPassword;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RegisterAccount;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
using UserControl = System.Windows.Controls.UserControl;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class TabItemTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Static, so all XAML uses across the process share one selector; it holds no per-use
        /// state.
        /// </summary>
        private static TabItemTemplateSelector _featureDataTemplateSelector;

        /// <summary>
        /// The first call creates the selector; later calls return the stored one.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new TabItemTemplateSelector());
        }

        private class TabItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // Each branch returns the resource found from this element upward. A key that
                // can't be resolved makes FindResource throw, and a resource that isn't a template
                // comes back as null.
                if (container is FrameworkElement element)
                {
                    // Tests run in this order and stop at the first match, so a view model
                    // matching two tests gets only the earlier template.
                    if (item is DetectionAssistantTabItemViewModel)
                    {
                        return element.FindResource("SystemDeviceInfoTemplate") as DataTemplate;
                    }

                    if (item is ExamDatasViewModel)
                    {
                        return element.FindResource("ExamDatasTabContentTemplate") as DataTemplate;
                    }

                    if (item is LocalExamImagesViewModel)
                    {
                        return element.FindResource("LocalImagesTabContentTemplate") as DataTemplate;
                    }

                    // Normal and consultation report tabs use the same content template.
                    if (item is ReportsTabItemViewModel || item is ConsultationReportsTabItemViewModel)
                    {
                        return element.FindResource("ReportsTabContentTemplate") as DataTemplate;
                    }

                    if (item is MyPageViewModel)
                    {
                        return element.FindResource("AccountDetailTemplate") as DataTemplate;
                    }

                    if (item is AboutViewModel)
                    {
                        return element.FindResource("SystemAboutTemplate") as DataTemplate;
                    }

                    // Setting option groups get SystemOptionGroupTemplate, while
                    // SystemSettingGroupViewModel further down gets a separate remote service
                    // template.
                    if (item is SettingOptionGroupViewModel)
                    {
                        return element.FindResource("SystemOptionGroupTemplate") as DataTemplate;
                    }

                    // Registration and recovery each have phone and email variants, with separate
                    // templates.
                    if (item is PhoneRegisterViewModel)
                    {
                        return element.FindResource("PhoneRegisterTabContentTemplate") as DataTemplate;
                    }

                    if (item is EmailRegisterViewModel)
                    {
                        return element.FindResource("EmailRegisterTabContentTemplate") as DataTemplate;
                    }

                    if (item is EmailRecoverViewModel)
                    {
                        return element.FindResource("EmailRecoverPasswordTabContentTemplate") as DataTemplate;
                    }

                    if (item is PhoneRecoverViewModel)
                    {
                        return element.FindResource("PhoneRecoverPasswordTabContentTemplate") as DataTemplate;
                    }

                    if (item is ServerSettingTabItemViewModel)
                    {
                        return element.FindResource("ServerTemplate") as DataTemplate;
                    }

                    if (item is SystemSettingGroupViewModel)
                    {
                        return element.FindResource("RemoteServiceSystemSettingGroupTemplate") as DataTemplate;
                    }

                    // The two home statistics view models and device distribution each map to
                    // their own statistics template.
                    if (item is LorvizoHomeStatisticsViweModel)
                    {
                        return element.FindResource("LorvizoStatisticsTemplate") as DataTemplate;
                    }

                    if (item is MaintainHomeStatisticsViewModel)
                    {
                        return element.FindResource("MaintainStatisticsTemplate") as DataTemplate;
                    }

                    if (item is DeviceDistributionViewModel)
                    {
                        return element.FindResource("DeviceDistributionTemplate") as DataTemplate;
                    }

                    // Local diagnosis images and videos use different content templates.
                    if (item is LocalDiagnosisImagesViewModel)
                    {
                        return element.FindResource("LocalDiagnosisImagesTabContentTemplate") as DataTemplate;
                    }

                    if (item is LocalDiagnosisVideosViewModel)
                    {
                        return element.FindResource("LocalDiagnosisVideosTabContentTemplate") as DataTemplate;
                    }

                    if (item is AgentSettingTabItemViewModel)
                    {
                        return element.FindResource("AgentSettingTemplate") as DataTemplate;
                    }

                    if (item is NetworkConnectTabItemViewModel)
                    {
                        return element.FindResource("NetworkConnectTemplate") as DataTemplate;
                    }

                    if (item is FollowUpRecordsViewModel)
                    {
                        return element.FindResource("FollowUpRecordsTabContentTemplate") as DataTemplate;
                    }
                }

                // Reached for any item type not listed above, including null, or for a container
                // that isn't a FrameworkElement.
                throw new InvalidConstraintException(string.Format("Not find template for {0}", item?.GetType()));
            }
        }
    }
}
