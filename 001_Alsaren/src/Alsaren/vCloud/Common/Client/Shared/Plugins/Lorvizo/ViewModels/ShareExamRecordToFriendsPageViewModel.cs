/*
 * Share page that sends an exam-record share message to each checked address. The message manager
 * gets one ShareContext per address, all built with the same parameter. The page then requests its
 * own close.
 */
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;


namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    internal class ShareExamRecordToFriendsPageViewModel : ShareBasePageViewModel, IShareExamRecordToFriendsPageViewModel
    {
        #region members

        private readonly ShareExamRecordMessageParameter _shareExamRecordMessageParameter;

        #endregion

        #region constructors

        public ShareExamRecordToFriendsPageViewModel(ShareExamRecordMessageParameter shareExamRecordMessageParameter)
        {
            _shareExamRecordMessageParameter = shareExamRecordMessageParameter;
        }
        #endregion

        #region protected methods
        protected override void OnExecuteSend(object o)
        {
            // With nothing checked, no message is sent, but the close is still requested.
            if (CheckedAddresses.Any())
            {
                var manager = AppManager.Instance.GetManager<IMessageManager>();
                foreach(var address in CheckedAddresses)
                {
                    manager.ShareMessage(new ShareContext(address.GetAddress(), _shareExamRecordMessageParameter));
                }
            }

            OnClosedRequest();
        }

        #endregion
    }
}
