/*
 * Sends one account's requests over a ClientLeaf connection. Each async request method builds a
 * protocol message, sends it with a ten-second timeout, and reads the reply through the matching
 * result type's Convert. A missing or unrecognised reply becomes null, false, Fail or an empty
 * list. Initialize must run before any request: with no leaf, _clientLeaf?.SendAsync yields null,
 * and awaiting that throws. Dispose removes the message subscription and clears the id and leaf.
 * While subscribed, UserApplicationChangedNotification messages are turned into Feature sequences
 * and raised as FeatureChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;
using Alsaren.vCloud.Protocol.Messages.Client.Live;
using Alsaren.vCloud.Protocol.Messages.Common;
using Admin = Alsaren.vCloud.Protocol.Messages.Admin;
using AfterSales = Alsaren.vCloud.Protocol.Messages.Client.AfterSales;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    /// <summary>
    /// 用户管理器
    /// </summary>
    public class Account : IAccount, IFeature, IDisposable
    {
        /// <summary>
        /// Sent as the account identifier in every request here except FindAdminsRequest. Dispose
        /// sets it to an empty string.
        /// </summary>
        private string _accountId;

        /// <summary>
        /// Set by Initialize and set to null by Dispose.
        /// </summary>
        private ClientLeaf _clientLeaf;

        public string AccountId => _accountId;

        /// <summary>
        /// Subscribes OnMessageArrived so feature notifications reach FeatureChanged. Dispose is
        /// the only place the handler is removed.
        /// </summary>
        public void Initialize(string accountId, ClientLeaf clientLeaf)
        {
            _accountId = accountId;
            _clientLeaf = clientLeaf;
            _clientLeaf.MessageArrived += OnMessageArrived;
        }

        public string GetStorageUrl()
        {
            // Builds no request; the helper derives the default storage server URL from the leaf.
            return StorageUrlHelper.GetDefaultStorageServerUrl(_clientLeaf);
        }

        /// <summary>
        /// 获取账户详情
        /// </summary>
        public async Task<AccountDetail> GetCurrentAccountDetailsAsync()
        {
            // Stays null when no reply arrives or the reply is not a GetAccountInfoSuccess.
            AccountDetail accountInfo = null;
            var resultMessage = await _clientLeaf?.SendAsync(new GetAccountInfoRequest(_accountId), 10 * 1000); //10秒超时
            if (resultMessage != null)
            {
                var resultInfo = GetAccountInfoSuccess.Convert(resultMessage);
                if (resultInfo != null)
                {
                    // Id comes from the stored account id, not from the reply. Terminal and
                    // organization entries fill the fields the reply lacks with false or empty
                    // strings.
                    accountInfo = new AccountDetail
                    {
                        FirstName = resultInfo.FirstName,
                        NickName = resultInfo.NickName,
                        Name = resultInfo.Name,
                        LastName = resultInfo.LastName,
                        AvatarImageToken = resultInfo.Avatar,
                        SmallAvatar = resultInfo.SmallAvatar,
                        Region = resultInfo.Region,
                        Phone = resultInfo.Phone,
                        Email = resultInfo.Email,
                        UserType = resultInfo.UserType,
                        GenderType = resultInfo.GenderType,
                        Id = _accountId,
                        Hospital = resultInfo.Hospital,
                        Department = resultInfo.Department,
                        UserPermission = resultInfo.UserPermission,
                        Terminals = resultInfo.AssignedTerminals.Select(terminal => new TerminalInfo(terminal.TerminalId, terminal.Description, false, terminal.Name,
                            string.Empty, terminal.OrganizationId, string.Empty, string.Empty, string.Empty, string.Empty, false)).ToList(),
                        Organizations = resultInfo.AssignedOrganizations.Select(organization => new OrganizationInfo(organization.OrganizationId, organization.Description,
                            string.Empty, string.Empty, organization.Name, string.Empty)).ToList(),
                        Features = resultInfo.AssignedFeatures.Select(application => new Feature(application.ApplicationId, application.ApplicationName)).ToList()
                    };
                }
            }
            return accountInfo;
        }

        #region 账户操作

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="originalPassword">原始密码</param>
        /// <param name="newPassword">新密码</param>
        public async Task<ChangePasswordResult> ChangePasswordAsync(string originalPassword, string newPassword)
        {
            var result = await _clientLeaf?.SendAsync(new ChangePasswordRequest(_accountId, originalPassword, newPassword), 10 * 1000);
            if (result != null)
            {
                // Checked in order: an OK result gives Success, then an
                // OriginalPasswordErrorResult gives WrongOriginalPassword. A timeout or any other
                // reply falls through to Fail.
                if (ResultMessage.Convert(result) == Alsaren.vCloud.Protocol.Messages.Client.CCR.OK)
                {
                    return ChangePasswordResult.Success;
                }
                if (OriginalPasswordErrorResult.Convert(result) != null)
                {
                    return ChangePasswordResult.WrongOriginalPassword;
                }
            }
            return ChangePasswordResult.Fail;
        }

        /// <summary>
        /// 修改头像
        /// </summary>
        public async Task<bool> ChangeAvatarAsync(byte[] smallHeadImage, string headImage)
        {
            var result = await _clientLeaf?.SendAsync(new ChangeHeadImageRequest(_accountId, smallHeadImage, headImage), 10 * 1000);
            // Returns false on a timeout or on any reply that is not OK.
            if (result != null && ResultMessage.Convert(result) == Alsaren.vCloud.Protocol.Messages.Client.CCR.OK)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 修改昵称和性别
        /// </summary>
        public async Task<bool> ChangeAccountInfoAsync(string nickName, GenderType genderType, string region, string hospital, string department)
        {
            // Sends nickname, gender, region, hospital and department in one request, and returns
            // true only for an OK reply.
            var result = await _clientLeaf?.SendAsync(new UpdateUserInfoRequest(_accountId, nickName, genderType, region, hospital, department), 10 * 1000);
            if (result != null && ResultMessage.Convert(result) == Alsaren.vCloud.Protocol.Messages.Client.CCR.OK)
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 获取当前账户绑定的终端
        /// </summary>
        public async Task<IEnumerable<TerminalInfo>> GetAssignedTerminalsAsync(String searchWord)
        {
            var resultMessage = await _clientLeaf?.SendAsync(new FindTerminalsRequest(_accountId, searchWord), 10 * 1000); //10秒超时
            if (resultMessage != null)
            {
                var resultInfo = FindTerminalsResult.Convert(resultMessage);
                // Returns null when the reply is not a FindTerminalsResult, and an empty list only
                // when there is no reply. The Select is not materialised, so TerminalInfo objects
                // are built each time the result is enumerated.
                return resultInfo?.EntityMessages.Select(m => new TerminalInfo(m.Id, m.Description, m.TerminalIsOnline, m.TerminalName,
                    m.TerminalModel, m.OrganizationId, m.OrganizationDescription, m.FileToken, m.OrganizationName, m.CreatorUserId, m.SupportLive, m.CreateTime));
            }
            return new List<TerminalInfo>();
        }

        /// <summary>
        /// One page of the users this account administers (protocol's FindUserInfoesRequest); none on a timeout or another reply.
        /// </summary>
        public async Task<IList<AccountDetail>> FindUsersAsync(int pageIndex, int pageSize, string keyword)
        {
            // A null keyword is sent as an empty string. pageIndex and pageSize are passed through
            // unchanged.
            var resultMessage = await _clientLeaf?.SendAsync(new Admin.FindUserInfoesRequest(_accountId, pageIndex, pageSize, keyword ?? string.Empty, false), 10 * 1000);
            var result = resultMessage == null ? null : Admin.FindUserInfoesResult.Convert(resultMessage);
            // Only the id, name, contact and permission fields are filled. The other AccountDetail
            // fields keep their defaults.
            return result == null ? new List<AccountDetail>() : result.UserInfoes.Select(m => new AccountDetail
            {
                Id = m.Id, Name = m.Name, FirstName = m.FirstName, LastName = m.LastName, Phone = m.Phone, Email = m.Email,
                UserPermission = m.UserPermission
            }).ToList();
        }

        /// <summary>
        /// One page of the terminals this account administers (protocol's FindTerminalsByAdminRequest).
        /// </summary>
        public async Task<IList<TerminalInfo>> FindTerminalsByAdminAsync(int pageIndex, int pageSize, string keyword)
        {
            var resultMessage = await _clientLeaf?.SendAsync(new Admin.FindTerminalsByAdminRequest(_accountId, pageIndex, pageSize, keyword ?? string.Empty), 10 * 1000);
            var result = resultMessage == null ? null : Admin.FindTerminalsByAdminResult.Convert(resultMessage);
            // Online state is always false, and description-style fields the reply lacks are empty
            // strings. Unlike GetAssignedTerminalsAsync, the result is materialised into a list.
            return result == null ? new List<TerminalInfo>() : result.TerminalMessages.Select(m => new TerminalInfo(m.Id, m.Description, false, m.Name,
                m.Model, m.OrganizationId, string.Empty, string.Empty, m.OrganizationName, string.Empty, m.SupportLive, m.CreateTime)).ToList();
        }

        /// <summary>
        /// One page of the agents (protocol's FindAdminsRequest).
        /// </summary>
        public async Task<IList<AccountDetail>> FindAdminsAsync(int pageIndex, int pageSize, string keyword)
        {
            // The request carries no account id, only paging and keyword.
            var resultMessage = await _clientLeaf?.SendAsync(new Admin.FindAdminsRequest(pageIndex, pageSize, keyword ?? string.Empty), 10 * 1000);
            var result = resultMessage == null ? null : Admin.FindAdminsResult.Convert(resultMessage);
            return result == null ? new List<AccountDetail>() : result.AdminInfoes.Select(m => new AccountDetail
            {
                Id = m.Id, Name = m.Name, FirstName = m.FirstName, LastName = m.LastName, Phone = m.Phone, Email = m.Email
            }).ToList();
        }

        /// <summary>
        /// The terminals this account serves as after-sales user (protocol's FindTerminalsBySalesUserRequest), all in one answer.
        /// </summary>
        public async Task<IList<TerminalInfo>> FindTerminalsBySalesUserAsync()
        {
            var resultMessage = await _clientLeaf?.SendAsync(new AfterSales.FindTerminalsBySalesUserRequest(_accountId), 10 * 1000);
            var result = resultMessage == null ? null : AfterSales.FindTerminalsBySalesUserResult.Convert(resultMessage);
            // No creation time is passed, and organization id, online state and live support are
            // left empty or false.
            return result == null ? new List<TerminalInfo>() : result.EntityMessages.Select(m => new TerminalInfo(m.Id, m.Description, false, m.Name,
                m.Model, string.Empty, m.OrganizationDescription, string.Empty, string.Empty, string.Empty, false)).ToList();
        }

        public void Dispose()
        {
            // The handler is removed before the leaf reference is dropped. A second Dispose skips
            // the unsubscribe because the leaf is already null.
            _accountId = string.Empty;
            if (_clientLeaf != null)
            {
                _clientLeaf.MessageArrived -= OnMessageArrived;
            }
            _clientLeaf = null;
        }

        private void OnMessageArrived(object sender, MessageArrivedEventArgs e)
        {
            // Every message on the leaf passes through here. Only those that Convert turns into a
            // notification raise FeatureChanged.
            var userApplicationChangedNotification = UserApplicationChangedNotification.Convert(e.Message);
            if (userApplicationChangedNotification != null)
            {
                // The sequence is lazy, so each enumeration by a handler builds new Feature
                // objects.
                var applications = userApplicationChangedNotification.ApplicationMessages.Select(x =>
                    new Feature(x.ApplicationId, x.ApplicationName));
                FeatureChanged?.Invoke(this, applications);
            }
        }

        public event EventHandler<IEnumerable<Feature>> FeatureChanged;
    }
}
