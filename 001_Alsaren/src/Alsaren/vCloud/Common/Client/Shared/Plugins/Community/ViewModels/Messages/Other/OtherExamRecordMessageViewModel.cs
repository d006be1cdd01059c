/*
 * View model for a shared exam record received from another user. The content parses to a
 * semicolon-separated string whose four fields fill the record id, patient, organization and
 * terminal names. A touch wraps these fields in a ShareExamRecordMessageParameter and opens a page
 * chosen by the login source.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other
{
    /// <summary>
    /// 对方发来的分享检查记录
    /// </summary>
    internal class OtherExamRecordMessageViewModel : UserMessageBaseViewModel, IExamRecordMessageViewModel
    {
        public OtherExamRecordMessageViewModel(LocalMessage message, string userId, string userName,
                                               byte[] userAvatar) : base(message.TableId, message.Id, message.UpdateTime,
                                                                         userId, userName, userAvatar)
        {
            string pinfo;
            if (vCloudClient.ExamRecordMessageParameter.TryParseContent(message.Content, out pinfo))
            {
                var sInfos = pinfo.Split(';');
                // Exactly four fields are required. "a;b;c;d" fills all four properties, while
                // three or five fields leave every property null.
                if (sInfos.Length == 4)
                {
                    ExamRecordId = sInfos[0];
                    PatientName = sInfos[1];
                    OrganizationName = sInfos[2];
                    TerminalName = sInfos[3];
                }
            }
        }

        public string ExamRecordId { get; }

        public string PatientName { get; }

        public string OrganizationName { get; }

        public string TerminalName { get; }

        protected override void OnTouch(object obj)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            var platform = AppManager.Instance.GetManager<IPlatformManager>();

            // The parameter is built even if parsing failed, in which case all four values are
            // null.
            var param = new ShareExamRecordMessageParameter(null, ExamRecordId, PatientName, OrganizationName,
                                                            TerminalName);

            // Mobile-device logins get the share page with the last flag true. Every other source
            // gets the record-info page with it false, and both are shown under the same interface
            // type.
            if (platform.LoginSource == LoginSource.MobileDevice)
            {
                var shareExamRecordPageViewModel = new ShareExamRecordPageViewModel(param);
                uiManager.ShowPageAsync<IShareExamRecordPageViewModel>(shareExamRecordPageViewModel, false, true);
            }
            else
            {
                var examRecordInfoViewModel = new ExamRecordInfoViewModel(param);
                uiManager.ShowPageAsync<IShareExamRecordPageViewModel>(examRecordInfoViewModel, false, false);
            }
        }
    }
}
