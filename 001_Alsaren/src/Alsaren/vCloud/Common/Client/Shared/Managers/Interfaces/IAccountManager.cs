using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Account manager for the current account, its organizations and its terminals, with data
    /// loaded both before and after the main page is shown.
    /// </summary>
    public interface IAccountManager : IClientManager, ILoadDataBeforeShowMainPageManager, ILoadDataAfterShowMainPageManager
    {
        /// <summary>
        /// Marks a visitor session.
        /// </summary>
        bool IsVisitor
        {
            get;
            set;
        }

        AccountDetail CurrentAccountDetail { get; }

        IReadOnlyList<OrganizationInfo> Organizations { get; }

        /// <summary>
        /// Assigned terminals, refreshed by RefreshTerminalsAsync and reported through
        /// TerminalsChanged.
        /// </summary>
        IReadOnlyList<TerminalInfo> Terminals { get; }

        /// <summary>
        /// Terminals found by the live search, reported through SearchLiveTerminalsChanged.
        /// </summary>
        IReadOnlyList<TerminalInfo> LiveTerminals { get; }

        /// <summary>
        /// The account's features (empty before they are loaded).
        /// </summary>
        IReadOnlyList<Feature> Features { get; }

        /// <summary>
        /// The account may see AI diagnosis results: only when its features hold "AIDiagnosis".
        /// </summary>
        bool HasAIDiagnosis { get; }

        /// <summary>
        /// The account may enter image quality reviews: only when its features hold "QualityControl".
        /// </summary>
        bool ifHasQCPermission { get; }

        event EventHandler<AccountDetailUpdatedArgs> AccountDetailUpdated;

        event EventHandler<CollectionChangedArgs<Feature>> FeatureCollectionChanged;

        event EventHandler TerminalsChanged;

        event EventHandler SearchLiveTerminalsChanged;

        event EventHandler<TerminalCoverIamgeChangedArgs> TermianlCoverChanged;

        /// <summary>
        /// Raised when a request finishes, carrying a success flag.
        /// </summary>
        event EventHandler<bool> RequestFinished;

        /// <summary>
        /// Change account avatar.
        /// </summary>
        Task<bool> ChangeAccountAvatarAsync(string imagePath);

        /// <summary>
        /// Uploads the signature image to storage and keeps its token on the current account
        /// (this client only: no server message sets an account's signature).
        /// </summary>
        Task<bool> ChangeAccountSignatureAsync(string imagePath);

        /// <summary>
        /// Drops the signature of the given token from the current account and the local cache.
        /// </summary>
        Task<bool> DeleteSignatureFromLocaldbAndClouddbAndLocalfile(string imageToken);

        /// <summary>
        /// Get account avatar
        /// </summary>
        Task<byte[]> GetAccountAvatarAsync(string imageToken, byte[] smallAvatar);

        /// <summary>
        /// Change account info.
        /// </summary>
        Task<bool> ChangeAccountInfoAsync(string nickName, Protocol.Infrastructures.GenderType genderType, string region, string hospital, string department);

        /// <summary>
        /// Change current account password async
        /// </summary>
        Task<ChangePasswordResult> ChangeAccountPasswordAsync(string originalPassword, string newPassword);

        /// <summary>
        /// Assign terminal async
        /// </summary>
        Task<AssignResult> AssignTerminalAsync(string dongleId, string password);

        /// <summary>
        /// Links the terminal with this unique id (a cart system's ultrasound box) to the account.
        /// </summary>
        Task<AssignTerminalResult> AssignTerminalByUniqueIdAsync(string uniqueId);

        /// <summary>
        /// Add new terminal.
        /// </summary>
        Task<AssignResult> AddNewTermianlAsync(NewTerminalInfo info, byte[] coverData, byte[] smallCoverData);

        /// <summary>
        /// Check terminal is existing async
        /// </summary>
        Task<CheckResult> IsTerminalExistingAsync(string terminalName);

        /// <summary>
        /// Get cover image async
        /// </summary>
        Task<byte[]> GetCoverImageAsync(string fileToken, bool isThumb);

        /// <summary>
        /// Remove assigned terminal by terminal id
        /// </summary>
        Task<AssignResult> RemoveAssigedTerminalAsync(string terminalId);

        /// <summary>
        /// Change terminal cover.
        /// </summary>
        Task<bool> ChangeTermianlCoverAsync(string path, string terminalId);

        /// <summary>
        /// Preview termianl cover
        /// </summary>
        bool PreviewTermianlCover(string path);

        /// <summary>
        /// Refresh assigned terminals
        /// </summary>
        Task<bool> RefreshTerminalsAsync(string searchWord, bool changed = false);

        /// <summary>
        /// Get organization infos async.
        /// </summary>
        Task<IEnumerable<OrganizationInfo>> GetOrganizationInfosAsync(string countryName, string provinceName, string cityName);
    }
}
