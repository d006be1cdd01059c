/*
 * Holds shared settings for secret-question storage, computed once when the type is first used:
 * the Secret folder under the platform's application folder, and the question list read from the
 * embedded resource. The language of that list is therefore fixed at that moment.
 */
using System.Collections.Generic;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
    /// <summary>
    /// 用户设置的密保问题与回复保存
    /// </summary>
    public class SecretQuestionConstant
    {
	    /// <summary>
	    /// Resolved during type initialisation; Folder depends on it, so it must stay declared
	    /// before Folder.
	    /// </summary>
	    private static readonly IPlatformManager PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();

	    /// <summary>
	    /// 保存路径
	    /// </summary>
	    public static readonly string Folder = Path.Combine(PlatformManager.VCloudFolder, "Secret");

        /// <summary>
        /// 可选密保问题列表
        /// </summary>
        public static readonly IList<string> SecretQuestionsList = SecretQuestions.GetSecretQuestions();
    }
}
