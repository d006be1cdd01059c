/*
 * Stores, fetches and deletes report templates, digital signature images and logo images through
 * ILocalDataManager. It records which template is the default through a user-setting parameter in
 * ISystemManager. The storage methods pass straight through, so ILocalDataManager decides what
 * happens on missing keys or duplicates. Both collaborators are fetched from AppManager when the
 * manager is built.
 */
using System.Collections.Generic;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate
{
    public class ReportTemplateManager : ClientManager, IReportTemplateManager
    {
        private readonly ILocalDataManager _localDataManager;
        private readonly ISystemManager    _systemManager;

        public ReportTemplateManager()
        {
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _systemManager    = AppManager.Instance.GetManager<ISystemManager>();
        }

        public IEnumerable<ReportTemplateInfo> GetAllTemplates()
        {
            return _localDataManager.GetAll<ReportTemplateInfo>();
        }

        public DigitalSignatureImage GetDigitalSignature(string key)
        {
            return _localDataManager.Get<DigitalSignatureImage>(key);
        }

        public IEnumerable<DigitalSignatureImage> GetAllDigitalSignatures()
        {
            return _localDataManager.GetAll<DigitalSignatureImage>();
        }

        public void DeleteTemplate(ReportTemplateInfo reportTemplateInfo)
        {
            _localDataManager.Delete(reportTemplateInfo);
        }

        public void DeleteDigitalSignature(DigitalSignatureImage digitalSignatureImage)
        {
            _localDataManager.Delete(digitalSignatureImage);
        }

        public void SaveDigitalSignature(DigitalSignatureImage digitalSignatureImage)
        {
            _localDataManager.Store(digitalSignatureImage);
        }

        public void SaveReportTemplate(ReportTemplateInfo reportTemplateInfo)
        {
            _localDataManager.Store(reportTemplateInfo);
        }

        public LogoImage GetLogoImage(string key)
        {
            return _localDataManager.Get<LogoImage>(key);
        }

        public bool SetDefaultReportTemplate(string reportTemplateName)
        {
            try
            {
                // Returns true whenever nothing throws, even when the DefaultReportTemplate
                // parameter is missing or the name is null or empty; in those cases nothing is
                // changed or saved. False means a step threw and the error was logged.
                var defaultReportTemplate = _systemManager.GetParameter<StringParameter>("DefaultReportTemplate");
                if (defaultReportTemplate != null && !string.IsNullOrEmpty(reportTemplateName))
                {
                    defaultReportTemplate.Value = reportTemplateName;

                    // The new value is persisted only by this save.
                    _systemManager.SaveUserSetting();
                }

                return true;
            }
            catch (System.Exception ex)
            {
                Logger.WriteLineError($"Set {reportTemplateName} to default report template error: {ex}");

                return false;
            }
        }
    }
}
