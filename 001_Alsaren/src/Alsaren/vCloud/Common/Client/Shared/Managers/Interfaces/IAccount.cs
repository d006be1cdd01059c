using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Account feature covering profile, password, avatar and assigned terminals.
    /// </summary>
    public interface IAccount : IFeature
    {
        /// <summary>
        /// Raised with the new feature set when it changes.
        /// </summary>
        event EventHandler<IEnumerable<Feature>> FeatureChanged;

        string AccountId { get; }

        /// <summary>
        /// Get current account details
        /// </summary>
        Task<AccountDetail> GetCurrentAccountDetailsAsync();

        /// <summary>
        /// Change password async
        /// </summary>
        Task<ChangePasswordResult> ChangePasswordAsync(string originalPassword, string newPassword);

        /// <summary>
        /// Change avatar async
        /// </summary>
        Task<bool> ChangeAvatarAsync(byte[] smallHeadImage, string headImage);

        /// <summary>
        /// Change account infos
        /// </summary>
        Task<bool> ChangeAccountInfoAsync(string nickName,GenderType genderType,string region,string hospital,string department);

        /// <summary>
        /// Get assigned terminals from server async
        /// </summary>
        Task<IEnumerable<TerminalInfo>> GetAssignedTerminalsAsync(string searchWord);

        /// <summary>
        /// One page of the users, terminals and agents the account administers; the terminals it serves after sales.
        /// </summary>
        Task<IList<AccountDetail>> FindUsersAsync(int pageIndex, int pageSize, string keyword);

        Task<IList<TerminalInfo>> FindTerminalsByAdminAsync(int pageIndex, int pageSize, string keyword);

        Task<IList<AccountDetail>> FindAdminsAsync(int pageIndex, int pageSize, string keyword);

        Task<IList<TerminalInfo>> FindTerminalsBySalesUserAsync();

        /// <summary>
        /// Get storage url.
        /// </summary>
        string GetStorageUrl();
    }
}
