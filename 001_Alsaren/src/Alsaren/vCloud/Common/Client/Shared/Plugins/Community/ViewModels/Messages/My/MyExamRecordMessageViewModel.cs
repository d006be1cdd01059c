/*
 * A sent exam-record chat message. Its content is parsed into record id, patient, organization and
 * terminal names. On touch, a failed send is resent and a successful one opens a page for the
 * record, chosen by login source. GetMessageParameter rebuilds the send parameter from the parsed
 * fields, and ResendMessage in the base class uses it.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My
{
    internal class MyExamRecordMessageViewModel : MyMessageBaseViewModel, IExamRecordMessageViewModel
    {
        private readonly string _content;

        public string ExamRecordId { get; }
        public string PatientName { get; }
        public string OrganizationName { get; }
        public string TerminalName { get; }
       

        public MyExamRecordMessageViewModel(LocalMessage message) : base(
            message.TableId, message.Id, message.UpdateTime, message.SenderId, message.Status, message.TransferId)
        {
            _content = message.Content;

            string content;
            // If the content cannot be parsed, all four properties stay null.
            if (ExamRecordMessageParameter.TryParseContent(message.Content, out content))
            {
                // Exactly four semicolon-separated parts are required: "r1;Name;Org;Term" fills
                // all four, while a name containing ';' gives five parts and leaves them all null.
                var splits = content.Split(';');
                if (splits.Length == 4)
                {
                    ExamRecordId = splits[0];
                    PatientName = splits[1];
                    OrganizationName = splits[2];
                    TerminalName = splits[3];
                }
            }
        }

        protected override void OnTouch(object obj)
        {
            // Statuses other than SendFail and SendSuccess, such as Sending, make a touch do
            // nothing.
            if (Status == MessageStatus.SendFail)
            {
                ResendMessage();
                return;
            }

            if (Status == MessageStatus.SendSuccess)
            {
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                var parameter =
                    new ShareExamRecordMessageParameter(null, ExamRecordId, PatientName, OrganizationName, TerminalName);
                // Mobile logins get the share page. Other login sources get the info view.
                if (PlatformManager.LoginSource == Protocol.Infrastructures.LoginSource.MobileDevice)
                {
                    // ShowPageAsync is not awaited, so OnTouch returns before the page is shown.
                    // Both branches register under the same IShareExamRecordPageViewModel
                    // interface.
                    uiManager.ShowPageAsync<IShareExamRecordPageViewModel>(
                        new ShareExamRecordPageViewModel(parameter));
                }
                else
                {
                    uiManager.ShowPageAsync<IShareExamRecordPageViewModel>(
                        new ExamRecordInfoViewModel(parameter));
                }
            }
        }

        protected override IMessageContentParameter GetMessageParameter(string messageId, string chatTableId)
        {
            // A resend is rebuilt from the parsed fields, so a message whose content failed to
            // parse is resent with null fields.
            return new ExamRecordMessageParameter(messageId, chatTableId, ExamRecordId, PatientName, OrganizationName, TerminalName);
        }
    }
}
