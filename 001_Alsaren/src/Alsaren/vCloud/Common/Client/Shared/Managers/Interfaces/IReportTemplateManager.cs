using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 处理报告模版和模版所包含的一些图片/数据库操作
    /// </summary>
    public interface IReportTemplateManager : IClientManager
    {
        /// <summary>
        /// 获取数据库中所有本地的模版
        /// </summary>
        /// <returns></returns>
        IEnumerable<ReportTemplateInfo> GetAllTemplates();

        /// <summary>
        /// 得到一个logo图片的数据实体
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        LogoImage GetLogoImage(string key);

        /// <summary>
        /// 得到一个签名图片的数据实体
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        DigitalSignatureImage GetDigitalSignature(string key);

        /// <summary>
        /// 删除模版
        /// </summary>
        /// <param name="reportTemplateInfo"></param>
        void DeleteTemplate(ReportTemplateInfo reportTemplateInfo);

        /// <summary>
        /// 得到所有签名模版
        /// </summary>
        /// <returns></returns>
        IEnumerable<DigitalSignatureImage> GetAllDigitalSignatures();

        /// <summary>
        /// 删除签名
        /// </summary>
        /// <param name="digitalSignatureImage"></param>
        void DeleteDigitalSignature(DigitalSignatureImage digitalSignatureImage);

        /// <summary>
        /// 储存签名数据
        /// </summary>
        /// <param name="digitalSignatureImage"></param>
        void SaveDigitalSignature(DigitalSignatureImage digitalSignatureImage);

        /// <summary>
        /// 储存报告模版数据
        /// </summary>
        /// <param name="reportTemplateInfo"></param>
        void SaveReportTemplate(ReportTemplateInfo reportTemplateInfo);

        /// <summary>
        /// 设置默认报告模版
        /// </summary>
        /// <param name="reportTemplateName"></param>
        /// <returns></returns>
        bool SetDefaultReportTemplate(string reportTemplateName);
    }
}
