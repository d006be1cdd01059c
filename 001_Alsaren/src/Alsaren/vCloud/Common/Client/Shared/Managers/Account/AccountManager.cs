/*
 * Keeps the signed-in account's details, its feature list, its assigned terminals and their
 * organizations in memory, mirrors them to the local data store, and raises events when they
 * change. Data arrives by three paths: LoadDataBeforeShowMainPage reads the local store,
 * LoadDataAfterShowMainPageAsync fetches from the server and compares with what is held, and the
 * push events subscribed in the constructor report terminal assignments and feature changes. User
 * actions such as avatar, signature, password, profile, terminal assignment and cover changes call
 * the remote client manager first and change local state only after it succeeds. Image tokens have
 * the form "storageAddress/id", and a cover token joins two of these with '|', small first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Storage;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Account
{
    public class AccountManager : ClientManager, IAccountManager
    {
        /// <summary>
        /// Only UpdateOrganizations takes this lock; the other writers replace _organizations
        /// without it.
        /// </summary>
        private readonly object _organizationLocker;
        /// <summary>
        /// Set only by AccountDetailChanged and null until a non-null detail has loaded. The
        /// avatar, signature, profile and add-terminal methods dereference it, so one of the load
        /// methods must run first; otherwise their catch blocks turn the null reference into a
        /// failure result.
        /// </summary>
        private AccountDetail _accountDetail;
        /// <summary>
        /// Held by RefreshTerminalsAsync, AddNewTerminal, RemoveTerminal and the server refresh
        /// while they compare or replace _terminals and _liveTerminals.
        /// </summary>
        private readonly object _terminalLocker;
        private readonly ILocalDataManager _localDataManager;
        private readonly IvCloudClientManager _vCloudClientManager;
        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// Result of the latest IsTerminalExistingAsync. AssignTerminalAsync reads its Organization
        /// and Terminal after a successful assignment and then clears it, so the check must come
        /// before the assignment of the same terminal.
        /// </summary>
        private CheckTerminalResultInfo _checkTerminalInfo;
        private List<TerminalInfo> _terminals;
        private List<OrganizationInfo> _organizations;
        /// <summary>
        /// Terminals whose name contains _searchWord, or the list the server returned for the last
        /// non-empty search.
        /// </summary>
        private List<TerminalInfo> _liveTerminals;
        /// <summary>
        /// Always lower-case. An empty value matches every name, because Contains with an empty
        /// string is true.
        /// </summary>
        private string _searchWord;
        /// <summary>
        /// Null until the first feature load. The null marks "never loaded" apart from an empty
        /// list, and CallFeatureCollectionChanged uses it to report every server feature as added
        /// on the first load.
        /// </summary>
        private List<Feature> _features;

        public event EventHandler<AccountDetailUpdatedArgs> AccountDetailUpdated;

        public event EventHandler<CollectionChangedArgs<Feature>> FeatureCollectionChanged;

        public event EventHandler TerminalsChanged;

        public event EventHandler SearchLiveTerminalsChanged;

        public event EventHandler<bool> RequestFinished;

        public event EventHandler<TerminalCoverIamgeChangedArgs> TermianlCoverChanged;

        public IReadOnlyList<TerminalInfo> Terminals => _terminals;

        /// <summary>
        /// Falls back to an empty list while _features is null, so the two feature flags below read
        /// false before any load.
        /// </summary>
        public IReadOnlyList<Feature> Features => (IReadOnlyList<Feature>)_features ?? new List<Feature>();

        /// <summary>
        /// Exact, case-sensitive match on the feature name.
        /// </summary>
        public bool HasAIDiagnosis => Features.Any(x => x.Name == "AIDiagnosis");

        public bool ifHasQCPermission => Features.Any(x => x.Name == "QualityControl");

        public IReadOnlyList<TerminalInfo> LiveTerminals => _liveTerminals;

        public bool IsVisitor { get; set; }

        public AccountDetail CurrentAccountDetail => _accountDetail;

        public IReadOnlyList<OrganizationInfo> Organizations => _organizations;

        /// <summary>
        /// The three managers are resolved from AppManager, so they must be registered before this
        /// constructor runs. The push subscriptions made here are removed in
        /// OnDisposeManagedResource.
        /// </summary>
        public AccountManager()
        {
            _organizationLocker = new object();
            _terminalLocker = new object();

            _organizations = new List<OrganizationInfo>();
            _terminals = new List<TerminalInfo>();
            _liveTerminals = new List<TerminalInfo>();
            _searchWord = string.Empty;

            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            _vCloudClientManager.AssignTerminal.AssignUserTerminalsChanged += OnAssignUserTerminalsChanged;
            _vCloudClientManager.AssignTerminal.AssignTerminalChanged += OnAssignTerminalChanged;
            _vCloudClientManager.Account.FeatureChanged += Account_FeatureChanged;
        }

        /// <summary>
        /// Detaches the three handlers, so the client manager's events no longer hold a reference
        /// to this instance.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            _vCloudClientManager.AssignTerminal.AssignUserTerminalsChanged -= OnAssignUserTerminalsChanged;
            _vCloudClientManager.AssignTerminal.AssignTerminalChanged -= OnAssignTerminalChanged;
            _vCloudClientManager.Account.FeatureChanged -= Account_FeatureChanged;
        }

        /// <summary>
        /// The server filters by searchWord. An empty word returns the full list, which updates
        /// both the stored terminal list and the live list; a non-empty word updates only the live
        /// list. Passing changed=true forces SearchLiveTerminalsChanged even when the live list is
        /// equal. A null searchWord throws on ToLower, and the catch returns false.
        /// </summary>
        public async Task<bool> RefreshTerminalsAsync(string searchWord, bool changed = false)
        {
            try
            {
                // Stored before the request so that later push events (AddNewTerminal,
                // RemoveTerminal) filter the live list against the same word.
                _searchWord = searchWord.ToLower();

                var terminals = (await _vCloudClientManager.Account.GetAssignedTerminalsAsync(searchWord)).ToList();
                lock (_terminalLocker)
                {
                    if (string.IsNullOrEmpty(searchWord))
                    {
                        // SequenceEqual compares element by element in order, so the same
                        // terminals in another order count as a change and are stored again.
                        if (!_terminals.SequenceEqual(terminals))
                        {
                            _terminals = terminals;
                            UpdateTerminalsToLocal(terminals);
                            TerminalsChanged?.Invoke(this, EventArgs.Empty);
                        }

                        // The non-short-circuit '|' evaluates both sides. With changed=true the
                        // event fires even when the lists are equal; for example, a refresh after
                        // a language switch can ask for a redraw with identical data.
                        if (!_liveTerminals.SequenceEqual(terminals) | changed)
                        {
                            _liveTerminals = terminals;
                            SearchLiveTerminalsChanged?.Invoke(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        if (!_liveTerminals.SequenceEqual(terminals) | changed)
                        {
                            _liveTerminals = terminals;
                            SearchLiveTerminalsChanged?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Refresh Terminals Exception :{e}");
                return false;
            }
        }

        /// <summary>
        /// The thumbnail goes to the server with the storage token, while the full image is cached
        /// locally under the token's id. The old cached avatar is then deleted, the local record is
        /// updated, a SmallAvatar change event is raised and group member rows get the new
        /// thumbnail. Returns false without changing state when no storage URL or upload token is
        /// returned, or when either image is missing.
        /// </summary>
        public async Task<bool> ChangeAccountAvatarAsync(string imagePath)
        {
            try
            {
                var url = _vCloudClientManager.Account.GetStorageUrl();
                if (string.IsNullOrWhiteSpace(url))
                {
                    return false;
                }

                // Built before the upload. If ImageHelper is null this is null, and the method
                // returns false after the upload.
                var smallAvatar = _platformManager.ImageHelper?.CreateImageThumbnail(imagePath, 96, 96, true);

                byte[] avatar;
                // On iOS the path goes straight to the image helper without a file check. On other
                // platforms a missing file gives an empty array.
                if (_platformManager.OSType == OSType.IOS)
                {
                    avatar = _platformManager.ImageHelper.LoadGalleryImage(imagePath);
                }
                else
                {
                    if (File.Exists(imagePath))
                    {
                        avatar = _platformManager.ImageHelper.LoadGalleryImage(imagePath);
                    }
                    else
                    {
                        avatar = new byte[0];
                    }
                }

                // The empty-avatar and thumbnail checks come after this call, so the upload runs
                // even with an empty array.
                var imageToken = await StorageHelper.UploadFileAsync(new TcpCreator(url), avatar);
                if (string.IsNullOrWhiteSpace(imageToken))
                {
                    return false;
                }

                var avatarLengthIsZero = avatar.Length == 0;
                if (avatarLengthIsZero || smallAvatar == null)
                {
                    return false;
                }

                await _vCloudClientManager.Account.ChangeAvatarAsync(smallAvatar, imageToken);
                var imageData = new ImageData
                {
                    Id = GetImageIdFromToken(imageToken),
                    ImageDatas = avatar
                };
                _localDataManager.Store(imageData);

                // The previous avatar's cache entry is removed only after the new image is stored,
                // so a failure in Store leaves the old entry in place.
                if (!string.IsNullOrWhiteSpace(_accountDetail.AvatarImageToken))
                {
                    var deleteImageData = new ImageData
                    {
                        Id = GetImageIdFromToken(_accountDetail.AvatarImageToken)
                    };
                    _localDataManager.Delete(deleteImageData);
                }
                _accountDetail.AvatarImageToken = imageToken;
                _accountDetail.SmallAvatar = smallAvatar;
                UpdateAccountDetailToLocal(_accountDetail);

                var detailItem = new AccountDetailItem(AccountItemType.SmallAvatar, smallAvatar);
                AccountDetailUpdated?.Invoke(this, new AccountDetailUpdatedArgs(new List<AccountDetailItem>() { detailItem }));

                UpdateGroupsAvatar(smallAvatar, _accountDetail.Id);

                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Change Account Avatar Failed: {e}");
                return false;
            }
        }

        /// <summary>
        /// The signature goes to storage like the avatar; its token and image stay on this client
        /// (the account's local record and image cache): no server message sets a signature.
        /// </summary>
        public async Task<bool> ChangeAccountSignatureAsync(string imagePath)
        {
            try
            {
                var url = _vCloudClientManager.Account.GetStorageUrl();
                // Unlike the avatar, the file must exist on every platform.
                if (string.IsNullOrWhiteSpace(url) || !File.Exists(imagePath))
                {
                    return false;
                }

                // Raw file bytes are used with no thumbnail, so SmallSignature holds the full
                // image.
                var signature = File.ReadAllBytes(imagePath);
                var imageToken = await StorageHelper.UploadFileAsync(new TcpCreator(url), signature);
                if (string.IsNullOrWhiteSpace(imageToken))
                {
                    return false;
                }

                _localDataManager.Store(new ImageData { Id = GetImageIdFromToken(imageToken), ImageDatas = signature });
                if (!string.IsNullOrWhiteSpace(_accountDetail.SignatureImageToken))
                {
                    _localDataManager.Delete(new ImageData { Id = GetImageIdFromToken(_accountDetail.SignatureImageToken) });
                }
                _accountDetail.SignatureImageToken = imageToken;
                _accountDetail.SmallSignature = signature;
                UpdateAccountDetailToLocal(_accountDetail);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Change Account Signature Failed: {e}");
                return false;
            }
        }

        /// <summary>
        /// Runs synchronously and wraps the result in a completed task. It deletes the local image
        /// cache entry for the token, and clears the account's signature fields only when the token
        /// is the current signature. A token without exactly one '/' throws in GetImageIdFromToken,
        /// and the method reports false.
        /// </summary>
        public Task<bool> DeleteSignatureFromLocaldbAndClouddbAndLocalfile(string imageToken)
        {
            try
            {
                _localDataManager.Delete(new ImageData { Id = GetImageIdFromToken(imageToken) });
                if (_accountDetail.SignatureImageToken == imageToken)
                {
                    _accountDetail.SignatureImageToken = null;
                    _accountDetail.SmallSignature = null;
                    UpdateAccountDetailToLocal(_accountDetail);
                }
                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Delete Account Signature Failed: {e}");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Falls back in order: the local image cache by id, then a download from storage, then the
        /// caller's smallAvatar, then the default avatar. The lookup runs on a pool thread because
        /// StorageHelper.GetFile returns its bytes synchronously. Any exception inside yields null,
        /// which moves on to the next fallback.
        /// </summary>
        public async Task<byte[]> GetAccountAvatarAsync(string imageToken, byte[] smallAvatar)
        {
            if (!string.IsNullOrEmpty(imageToken))
            {
                var avatar = await Task.Run(() =>
                {
                    try
                    {
                        var id = GetImageIdFromToken(imageToken);
                        var localData = _localDataManager.Get<ImageData>(id);
                        if (localData?.ImageDatas != null)
                        {
                            return localData.ImageDatas;
                        }

                        // GetImageIdFromToken has already checked that there are exactly two
                        // parts: the storage address in url[0] and the file id in url[1].
                        var url = imageToken.Split('/');
                        var avatarData = StorageHelper.GetFile(new TcpCreator(url[0]), url[1]);
                        // Only a non-empty download is cached, so an empty result is fetched again
                        // on the next call.
                        if (avatarData.Any())
                        {
                            var imageData = new ImageData
                            {
                                Id = id,
                                ImageDatas = avatarData
                            };
                            _localDataManager.Store(imageData);
                        }
                        return avatarData;
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLineError($"Get Account Avatar Failed: {e}");
                        return null;
                    }
                });
                if (avatar != null && avatar.Any())
                {
                    return avatar;
                }
            }

            if (smallAvatar != null && smallAvatar.Any())
            {
                return smallAvatar;
            }

            return LoadImageHelper.LoadDefaultUserAvatar();
        }

        public async Task<ChangePasswordResult> ChangeAccountPasswordAsync(string originalPassword, string newPassword)
        {
            try
            {
                var result = await _vCloudClientManager.Account.ChangePasswordAsync(originalPassword, newPassword);
                // After a successful change, a saved last-login profile that remembers the
                // password is rewritten with the new password. The process id, account id, name
                // and auto-login flag are kept as they were.
                if (result == ChangePasswordResult.Success)
                {
                    var accountProfileConfig = _localDataManager.AccountProfileConfig;
                    var profileOfLastLogin = accountProfileConfig?.AccountProfileItem.ProfileOfLastLogin;
                    if (profileOfLastLogin != null && profileOfLastLogin.IsRememberPassword)
                    {
                        accountProfileConfig.AddOrUpate(profileOfLastLogin.ProcessId, profileOfLastLogin.AccountId,
                            profileOfLastLogin.AccountName, newPassword, profileOfLastLogin.IsRememberPassword,
                            profileOfLastLogin.AutoLogin);
                        _localDataManager.Store(accountProfileConfig);
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Change Account Password Failed: {e}");
                // Exceptions map to Unknown rather than to a specific failure value.
                return ChangePasswordResult.Unknown;
            }
        }

        public async Task<bool> ChangeAccountInfoAsync(string nickName, GenderType genderType,
            string region, string hospital, string department)
        {
            try
            {
                var result =
                    await _vCloudClientManager.Account.ChangeAccountInfoAsync(nickName, genderType, region, hospital,
                        department);
                if (!result)
                {
                    return false;
                }

                // Runs only after the server accepted the change. It updates only the fields that
                // differ and raises one event for them.
                UpdateAccountdetail(nickName, genderType, region, hospital, department);

                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Change Account Info Failed: {e}");
                return false;
            }
        }

        public async Task<byte[]> GetCoverImageAsync(string fileToken, bool isThumb)
        {
            try
            {
                // The token must hold exactly two '|'-separated parts, small cover first and
                // original second. Anything else throws, and the catch returns an empty array.
                var tokens = GetFileTokens(fileToken);
                if (isThumb)
                {
                    return await GetCoverImage(tokens[0]);
                }

                return await GetCoverImage(tokens[1]);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get Teminal Cover Image Failed: {e}");
                return new byte[0];
            }
        }

        public async Task<AssignResult> AssignTerminalAsync(string terminalName, string password)
        {
            try
            {
                var assignResult = await _vCloudClientManager.AssignTerminal.AssignTerminalAsync(terminalName, password);
                // Fires with true whenever the server call returns, whatever the result; it does
                // not fire on an exception.
                RequestFinished?.Invoke(this, true);
                if (assignResult == AssignResult.Success)
                {
                    // Uses the organization and terminal captured by IsTerminalExistingAsync,
                    // because the assignment result carries neither.
                    UpdateOrganizations(_checkTerminalInfo.Organization);
                    AddNewTerminal(_checkTerminalInfo.Terminal);
                    _checkTerminalInfo = null;
                }
                return assignResult;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Assign Terminal Failed: {e}");
                // Every exception is reported as RequestTimeOut.
                return AssignResult.RequestTimeOut;
            }
        }

        public async Task<AssignTerminalResult> AssignTerminalByUniqueIdAsync(string uniqueId)
        {
            try
            {
                // Only wraps the server result. Local organization and terminal lists are left as
                // they are.
                var assignResult = await _vCloudClientManager.AssignTerminal.AssignTerminalByUniqueIdAsync(uniqueId);
                RequestFinished?.Invoke(this, true);
                return new AssignTerminalResult(assignResult);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Assign Terminal By UniqueId Failed: {e}");
                return new AssignTerminalResult(AssignResult.RequestTimeOut);
            }
        }

        public async Task<AssignResult> AddNewTermianlAsync(NewTerminalInfo info, byte[] originalCoverData,
            byte[] smallCoverData)
        {
            try
            {
                // The covers are uploaded before the terminal is created. The arguments go in the
                // order small, original, and the joined token is empty unless both uploads return
                // a token.
                var fileToken = await GetCoverImageFileToken(smallCoverData, originalCoverData);
                // An empty token is accepted only when no cover bytes were given; if either cover
                // has data, a missing token stops the request with UploadCoverFail.
                if ((originalCoverData != null && originalCoverData.Any()) ||
                    (smallCoverData != null && smallCoverData.Any()))
                {
                    if (string.IsNullOrEmpty(fileToken))
                    {
                        return AssignResult.UploadCoverFail;
                    }
                }

                var result = await _vCloudClientManager.AssignTerminal.AddNewTerminalAsync(info, fileToken);
                RequestFinished?.Invoke(this, true);
                if (result.Status == AssignResult.Success)
                {
                    // The new organization and terminal are built locally from the request plus
                    // the ids and file token the server returned. The owner is the current
                    // account, and the creation time is local DateTime.Now.
                    var organization = new OrganizationInfo(result.OrganizationId, info.OrganizationDescription,
                        string.Empty, string.Empty, info.OrganizationName, string.Empty);
                    UpdateOrganizations(organization);
                    var newTerminal = new TerminalInfo(result.TerminalId, info.TermianlDescription, false,
                        info.TerminalName, info.TerminalModel, result.OrganizationId, info.OrganizationDescription,
                        result.FileToken, info.OrganizationName, _accountDetail.Id, info.SupportLive, DateTime.Now);
                    AddNewTerminal(newTerminal);
                }

                return result.Status;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Add New Terminal Failed: {e}");
                return AssignResult.RequestTimeOut;
            }
        }

        public async Task<CheckResult> IsTerminalExistingAsync(string terminalName)
        {
            try
            {
                // Stored even when the status is not a success. If the call throws, the previous
                // value stays.
                _checkTerminalInfo = await _vCloudClientManager.AssignTerminal.CheckTerminalIsExistAsync(terminalName);
                return _checkTerminalInfo.Status;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Check Terminal Is Exist Failed: {e}");
                return CheckResult.RequestTimeOut;
            }
        }

        public async Task<AssignResult> RemoveAssigedTerminalAsync(string terminalId)
        {
            try
            {
                var result = await _vCloudClientManager.AssignTerminal.DeleteTerminalAsync(terminalId);
                RequestFinished?.Invoke(this, true);
                if (result)
                {
                    // The lookup runs outside the lock; RemoveTerminal takes the lock and checks
                    // again by Id.
                    var terminal = _terminals.FirstOrDefault(p => p.Id == terminalId);
                    if (terminal != null)
                    {
                        RemoveTerminal(terminal);
                    }

                    return AssignResult.Success;
                }

                return AssignResult.Fail;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Remove User Terminal Failed: {e}");
                return AssignResult.RequestTimeOut;
            }
        }

        public async Task<IEnumerable<OrganizationInfo>> GetOrganizationInfosAsync(string countryName,
            string provinceName, string cityName)
        {
            try
            {
                return await _vCloudClientManager.AssignTerminal.GetOrganizationInfosAsync(countryName, provinceName, cityName);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get Organization infos Failed: {e}");
                // An empty result also stands for a failure, so callers cannot tell an error from
                // no matches.
                return new OrganizationInfo[0];
            }
        }

        public async Task<bool> ChangeTermianlCoverAsync(string path, string terminalId)
        {
            try
            {
                var result = false;
                // Same platform rule as the avatar: iOS skips the file check, and elsewhere a
                // missing file returns false with no event.
                if (_platformManager.OSType == OSType.IOS)
                {
                    result = await UploadImageAsync(path, terminalId);
                }
                else
                {
                    if (File.Exists(path))
                    {
                        result = await UploadImageAsync(path, terminalId);
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Change Terminal Cover Failed: {e}");
                return false;
            }
        }

        /// <summary>
        /// Raises TermianlCoverChanged with the original image and then the compressed one. With an
        /// empty terminalId nothing is uploaded, which suits a cover chosen for a terminal not yet
        /// created. With an id, the event fires only after the server accepted the new cover token.
        /// </summary>
        private async Task<bool> UploadImageAsync(string path, string terminalId)
        {
            var items = new List<TerminalCoverImageItem>();
            var originalCoverData = _platformManager.ImageHelper.LoadGalleryImage(path);
            items.Add(new TerminalCoverImageItem(CoverIamgeType.Original, originalCoverData));
            var smallCoverData = _platformManager.ImageHelper?.CompressImage(path, 100, 230, 230, true);
            items.Add(new TerminalCoverImageItem(CoverIamgeType.Small, smallCoverData));
            if (!string.IsNullOrEmpty(terminalId))
            {
                if (!await UpdateTerminalCoverAsync(terminalId, smallCoverData, originalCoverData))
                {
                    return false;
                }
            }

            TermianlCoverChanged?.Invoke(this, new TerminalCoverIamgeChangedArgs(items, terminalId));
            return true;
        }

        /// <summary>
        /// Never uploads. It raises the cover event with an empty terminal id so the chosen image
        /// can be shown, and returns false only for a missing file off iOS or on an exception.
        /// </summary>
        public bool PreviewTermianlCover(string path)
        {
            try
            {
                var result = false;
                if (_platformManager.OSType == OSType.IOS)
                {
                    result = PreviewImage(path);
                }
                else
                {
                    if (File.Exists(path))
                    {
                        result = PreviewImage(path);
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Change Terminal Cover Failed: {e}");
                return false;
            }
        }

        private bool PreviewImage(string path)
        {
            var items = new List<TerminalCoverImageItem>();
            var originalCoverData = _platformManager.ImageHelper.LoadGalleryImage(path);
            items.Add(new TerminalCoverImageItem(CoverIamgeType.Original, originalCoverData));
            var smallCoverData = _platformManager.ImageHelper?.CompressImage(path, 100, 230, 230, true);
            items.Add(new TerminalCoverImageItem(CoverIamgeType.Small, smallCoverData));
            TermianlCoverChanged?.Invoke(this, new TerminalCoverIamgeChangedArgs(items, string.Empty));
            return true;
        }

        private void Account_FeatureChanged(object sender, IEnumerable<Feature> featuresArgs)
        {
            // Materialised once so that the diff and the store see the same items. The features
            // are stored only when the diff reports an added or removed feature.
            var features = featuresArgs.ToList();
            var result = CallFeatureCollectionChanged(features);
            if (result)
            {
                UpdateFeaturesToLocal(features);
            }
        }

        /// <summary>
        /// Stale ids must be deleted from the store before the lists are replaced, because the
        /// delete helpers compare the new list with the one still held. For example, with
        /// organizations {A,B} held and {B,C} pushed, A is deleted and then B and C are stored.
        /// This handler takes neither lock.
        /// </summary>
        private void OnAssignUserTerminalsChanged(object sender, AssignUserTerminalsByAdminArgs e)
        {
            DeleteOrganizationFromLocalData(e.Organization);
            _organizations = e.Organization;
            UpdateOrganizationsToLocal(_organizations);

            DeleteTerminalFromLocalData(e.Terminals);
            _terminals = e.Terminals;
            UpdateTerminals();
            UpdateLiveTerminals();
        }

        private void OnAssignTerminalChanged(object sender, AssignTerminalChangedArgs arg)
        {
            // An addition merges the organization if its id is new and then adds the terminal. A
            // removal relies on RemoveTerminal's id check, so an unknown terminal is ignored.
            if (arg.IsAdd)
            {
                UpdateOrganizations(arg.OrganizationInfo);
                AddNewTerminal(arg.TerminalInfo);
            }
            else
            {
                RemoveTerminal(arg.TerminalInfo);
            }
        }

        /// <summary>
        /// Server errors are only logged, so the main page keeps whatever
        /// LoadDataBeforeShowMainPage loaded.
        /// </summary>
        public async Task LoadDataAfterShowMainPageAsync()
        {
            Logger.WriteLineInfo("Begin AccountManager OnLogin ");
            try
            {
                await UpdateServerAccountDetailsAsync();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"UpdateServerAccountDetails account failed : {e}");
            }

            Logger.WriteLineInfo("End AccountManager OnLogin ");
        }

        /// <summary>
        /// A failed upload yields an empty token, which is not sent to the server; the method
        /// then returns false.
        /// </summary>
        private async Task<bool> UpdateTerminalCoverAsync(string terminalId, byte[] smallCoverData,
            byte[] originalCoverData)
        {
            var fileToken = await GetCoverImageFileToken(smallCoverData, originalCoverData);
            if (string.IsNullOrEmpty(fileToken))
            {
                return false;
            }
            var result = await _vCloudClientManager.AssignTerminal.UpdateTermianlCoverFileTokenAsync(terminalId, fileToken);
            // On success the terminal's old cover pair is removed from the image cache, and the
            // terminal is stored with the new token. This changes the shared instance outside the
            // lock and raises no terminal event.
            if (result)
            {
                var terminal = _terminals.FirstOrDefault(x => x.Id == terminalId);
                if (terminal != null)
                {
                    if (!string.IsNullOrWhiteSpace(terminal.FileToken))
                    {
                        DeleteLocalTerminalCover(terminal.FileToken);
                    }

                    terminal.FileToken = fileToken;
                    _localDataManager.Store(terminal);
                }
            }

            return result;
        }

        /// <summary>
        /// Uploads small then original and caches each image under its token id. For example,
        /// tokens "s/1" and "s/2" give "s/1|s/2". If either upload returns a blank token the result
        /// is empty and nothing is cached, though the other upload has already taken place.
        /// </summary>
        private async Task<string> GetCoverImageFileToken(byte[] smallCoverData, byte[] originalCoverData)
        {
            var smallCoverFileToken = await _vCloudClientManager.AssignTerminal.UploadCoverImageAsync(smallCoverData);
            var originalCoverFileToken = await _vCloudClientManager.AssignTerminal.UploadCoverImageAsync(originalCoverData);
            var fileToken = string.Empty;
            if (!string.IsNullOrWhiteSpace(smallCoverFileToken) && !string.IsNullOrWhiteSpace(originalCoverFileToken))
            {
                fileToken = $"{smallCoverFileToken}|{originalCoverFileToken}";
                // A token that does not split into exactly two '/' parts throws here, and the
                // exception reaches the caller's catch.
                StoreCoverImage(smallCoverFileToken, smallCoverData);
                StoreCoverImage(originalCoverFileToken, originalCoverData);
            }

            return fileToken;
        }

        /// <summary>
        /// The presence check is by Id, but List.Remove removes by the element type's equality, so
        /// the instance passed in decides which entry is removed. After that the cover cache and
        /// store row are deleted, TerminalsChanged fires and the live list is adjusted.
        /// </summary>
        private void RemoveTerminal(TerminalInfo terminal)
        {
            lock (_terminalLocker)
            {
                if (_terminals.FirstOrDefault(x => x.Id == terminal.Id) != null)
                {
                    _terminals.Remove(terminal);
                    // DeleteLocalTerminalCover needs the "small|original" form; a token in any
                    // other form throws out of this lock.
                    if (!string.IsNullOrEmpty(terminal.FileToken))
                    {
                        DeleteLocalTerminalCover(terminal.FileToken);
                    }

                    _localDataManager.Delete<TerminalInfo>(terminal.Id);
                    UpdateTerminals();
                    ChangeLiveTerminals(terminal, false);
                }
            }
        }

        private void AddNewTerminal(TerminalInfo terminal)
        {
            lock (_terminalLocker)
            {
                // A terminal whose Id is already present is ignored, so repeated push events do
                // not add duplicates.
                if (_terminals.FirstOrDefault(x => x.Id == terminal.Id) == null)
                {
                    _terminals.Add(terminal);
                    UpdateTerminals();
                    ChangeLiveTerminals(terminal, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the live list from _terminals and always raises SearchLiveTerminalsChanged,
        /// even when the result is unchanged.
        /// </summary>
        private void UpdateLiveTerminals()
        {
            var terminals = new List<TerminalInfo>();
            // The name is lower-cased and _searchWord is already lower-case, so the match ignores
            // case. For example, search "ct" over "CT-01" and "MR-2" keeps only "CT-01".
            terminals.AddRange(_terminals.Where(x =>
                x.Name.ToLower().Contains(_searchWord) || x.Name.ToLower().Contains(_searchWord) ||
                x.Name.ToLower().Contains(_searchWord)).ToList());
            _liveTerminals = terminals;
            SearchLiveTerminalsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ChangeLiveTerminals(TerminalInfo terminal, bool isAdd)
        {
            var changed = false;
            // Terminals that do not match the search word leave the live list and the event
            // untouched.
            if (terminal.Name.ToLower().Contains(_searchWord) || terminal.Name.ToLower().Contains(_searchWord) ||
                terminal.Name.ToLower().Contains(_searchWord))
            {
                var t = _liveTerminals.FirstOrDefault(x => x.Id == terminal.Id);
                if (isAdd)
                {
                    if (t == null)
                    {
                        _liveTerminals.Add(terminal);
                    }
                }
                else
                {
                    if (t != null)
                    {
                        _liveTerminals.Remove(terminal);
                    }
                }

                // Set whenever the name matches, so the event also fires when the terminal was
                // already present or already absent.
                changed = true;
            }

            if (changed)
            {
                SearchLiveTerminalsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void UpdateTerminals()
        {
            // StoreMany writes the current items but deletes nothing, so callers that drop
            // terminals delete their rows separately.
            UpdateTerminalsToLocal(_terminals);
            TerminalsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateOrganizations(OrganizationInfo organization)
        {
            lock (_organizationLocker)
            {
                // Only an organization with a new id is added. The whole list is then stored
                // again.
                if (_organizations.FirstOrDefault(x => x.Id == organization.Id) == null)
                {
                    _organizations.Add(organization);
                    UpdateOrganizationsToLocal(_organizations);
                }
            }
        }

        private void StoreCoverImage(string fileToken, byte[] imageData)
        {
            // A blank token caches nothing.
            if (!string.IsNullOrWhiteSpace(fileToken))
            {
                var id = GetImageIdFromToken(fileToken);
                var terminalImage = new TerminalImageData
                {
                    Id = id,
                    ImageDatas = imageData
                };
                StoreTerminalImage(terminalImage);
            }
        }

        private void StoreTerminalImage(TerminalImageData terminalImageData)
        {
            _localDataManager.Store(terminalImageData);
        }

        /// <summary>
        /// The cache is keyed by the part after '/'. An empty cached array counts as missing, and
        /// the image is fetched with the storage address and id taken from the token.
        /// </summary>
        private async Task<byte[]> GetCoverImage(string fileToken)
        {
            var id = GetImageIdFromToken(fileToken);
            var imageData = GetCoverImageFromLocalData(id);
            if (imageData.Any())
            {
                return imageData;
            }

            var tokens = fileToken.Split('/');
            return await GetCoverImageFromServerAsync(tokens[0], tokens[1]);
        }

        private byte[] GetCoverImageFromLocalData(string fileTokenId)
        {
            var coverData = _localDataManager.Get<TerminalImageData>(fileTokenId);
            if (coverData != null)
            {
                return coverData.ImageDatas;
            }

            return new byte[0];
        }

        private void DeleteLocalTerminalCover(string fileToken)
        {
            var tokens = GetFileTokens(fileToken);
            // Both cache entries of the cover pair are removed. A malformed token throws from
            // GetFileTokens before anything is deleted.
            _localDataManager.Delete<TerminalImageData>(GetImageIdFromToken(tokens[0]));
            _localDataManager.Delete<TerminalImageData>(GetImageIdFromToken(tokens[1]));
        }

        private async Task<byte[]> GetCoverImageFromServerAsync(string storageUrl, string fileTokenId)
        {
            var imageData = await _vCloudClientManager.AssignTerminal.GetCoverImageAsync(storageUrl, fileTokenId);

            // The server result is cached even when empty; GetCoverImage then treats that empty
            // entry as missing and asks the server again.
            var terminalImage = new TerminalImageData
            {
                Id = fileTokenId,
                ImageDatas = imageData
            };
            StoreTerminalImage(terminalImage);
            return imageData;
        }

        /// <summary>
        /// Fills state from the local store in order: features, account detail, terminals,
        /// organizations. It raises the change events so that the page can show cached data before
        /// any network call. If the store returns no terminal list, _terminals stays null and no
        /// terminal events fire. Errors are logged and partial state remains.
        /// </summary>
        public void LoadDataBeforeShowMainPage()
        {
            Logger.WriteLineInfo("Enter get local account datas");

            var accountId = _localDataManager.AccountId;
            try
            {
                var features = _localDataManager.GetAll<Feature>().ToList();
                CallFeatureCollectionChanged(features);

                var accountDetail = _localDataManager?.Get<AccountDetail>(accountId);
                AccountDetailChanged(accountDetail);

                _terminals = _localDataManager.GetAll<TerminalInfo>()?.ToList();
                _organizations = _localDataManager.GetAll<OrganizationInfo>()?.ToList();

                if (_terminals != null)
                {
                    UpdateLiveTerminals();
                    TerminalsChanged?.Invoke(this,EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get local account Data failed :{e}");
            }
        }

        /// <summary>
        /// Fetches the account detail and returns early if it fails, leaving local data as it was.
        /// Features and the detail are diffed and stored only when changed. Terminals and
        /// organizations are replaced only when they differ from what is held, stale rows are
        /// deleted first, and TerminalsChanged fires once if either list changed.
        /// </summary>
        private async Task UpdateServerAccountDetailsAsync()
        {
            Logger.WriteLineInfo("Enter get server account datas");
            AccountDetail accountInfo = null;

            try
            {
                accountInfo = await _vCloudClientManager.Account.GetCurrentAccountDetailsAsync();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get account info failed :{e}");
            }

            Logger.WriteLineInfo("End get server account datas");

            if (accountInfo == null)
            {
                return;
            }

            var features = accountInfo.Features;
            var featureResult = CallFeatureCollectionChanged(features);
            if (featureResult)
            {
                UpdateFeaturesToLocal(features);
            }

            var accountDetailResult = AccountDetailChanged(accountInfo);
            if (accountDetailResult)
            {
                UpdateAccountDetailToLocal(accountInfo);
            }

            // Outside the try above, so a failure here propagates to
            // LoadDataAfterShowMainPageAsync after the features and detail have already been
            // applied.
            var terminals = (await _vCloudClientManager.Account.GetAssignedTerminalsAsync(string.Empty)).ToList();
            bool terminalResult;
            lock (_terminalLocker)
            {
                terminalResult = Terminals.SequenceEqual(terminals);
                if (!terminalResult)
                {
                    // Must run before _terminals is replaced, since it compares the server list
                    // with the terminals still held.
                    DeleteTerminalFromLocalData(terminals);
                    _terminals = terminals;
                    UpdateLiveTerminals();
                    UpdateTerminalsToLocal(terminals);
                }
            }

            // Compared and replaced outside _organizationLocker.
            var organizationsResult = _organizations.SequenceEqual(accountInfo.Organizations);
            if (!organizationsResult)
            {
                DeleteOrganizationFromLocalData(accountInfo.Organizations);
                _organizations = accountInfo.Organizations;
                UpdateOrganizationsToLocal(accountInfo.Organizations);
            }

            // The non-short-circuit '|' evaluates both flags, and one event covers either change.
            if (!terminalResult | !organizationsResult)
            {
                TerminalsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Diffs by Id and raises FeatureCollectionChanged with the removed and added features. For
        /// example, held {1,2} and server {2,3} give removed {1} and added {3}. Returns true only
        /// when something was added or removed, which tells callers to store the full server list.
        /// A null input leaves state untouched and returns false.
        /// </summary>
        private bool CallFeatureCollectionChanged(List<Feature> serverFeatures)
        {
            if (serverFeatures == null)
            {
                Logger.WriteLineWarn("Get Features is null");
                return false;
            }

            List<Feature> removed;
            List<Feature> added;
            if (_features == null)
            {
                // On the first load every server feature counts as added, and removed stays null
                // rather than empty.
                added = serverFeatures;
                removed = null;
            }
            else
            {
                // Equal lists end early and leave _features as it is.
                if (_features.SequenceEqual(serverFeatures))
                {
                    return false;
                }

                var featureIds = serverFeatures.Select(f => f.Id);
                removed = _features.Where(m => !featureIds.Contains(m.Id)).ToList();
                _localDataManager.DeleteMany<Feature>(removed.Select(x => x.Id).ToList());

                var currentFeatureIds = _features.Select(f => f.Id);
                added = serverFeatures.Where(f => !currentFeatureIds.Contains(f.Id)).ToList();
            }

            // The work-order feature is left out of the added set reported in the event, but it is
            // still kept in _features.
            added = added.Where(m => m.Name != PluginType.WorkOrderStystem.ToString()).ToList();

            // Replaced even when the ids are unchanged. For example, the same features in another
            // order fail SequenceEqual but give empty added and removed sets, so the method
            // returns false and callers store nothing.
            _features = serverFeatures;
            if (added.Count <= 0 && (removed == null || removed.Count <= 0))
            {
                return false;
            }

            Logger.WriteLineInfo(
                $"Call feature collection changed,removed: {removed?.Count},added: {added.Count}");
            var featuresCollection = new CollectionChangedArgs<Feature>(removed, added);
            FeatureCollectionChanged?.Invoke(this, featuresCollection);

            DeleteFeaturesFromLocal(removed);

            return true;
        }

        /// <summary>
        /// Compares the new detail with the held one and raises AccountDetailUpdated with one item
        /// per changed field; on the first load every field is included. The new detail is adopted
        /// and the event raised even when nothing changed or building the list threw. Returns
        /// whether any item was produced, and callers store the detail only then.
        /// </summary>
        private bool AccountDetailChanged(AccountDetail newAccountDetail)
        {
            if (newAccountDetail == null)
            {
                return false;
            }

            var detaillist = new List<AccountDetailItem>();
            try
            {
                // A missing avatar is replaced with the default image before the comparison, so
                // both the event and the stored record carry a picture.
                if (newAccountDetail.SmallAvatar == null || newAccountDetail.SmallAvatar.Length == 0)
                {
                    newAccountDetail.SmallAvatar = LoadImageHelper.LoadDefaultUserAvatar();
                }

                if (_accountDetail == null)
                {
                    detaillist.Add(new AccountDetailItem(AccountItemType.Hospital, newAccountDetail.Hospital));
                    detaillist.Add(new AccountDetailItem(AccountItemType.Department, newAccountDetail.Department));
                    detaillist.Add(new AccountDetailItem(AccountItemType.Gender,
                        newAccountDetail.GenderType.ToString().Translate()));
                    detaillist.Add(new AccountDetailItem(AccountItemType.NickName, newAccountDetail.NickName));
                    detaillist.Add(new AccountDetailItem(AccountItemType.Region, newAccountDetail.Region));
                    detaillist.Add(new AccountDetailItem(AccountItemType.UserName, newAccountDetail.Name));
                    detaillist.Add(new AccountDetailItem(AccountItemType.SmallAvatar, newAccountDetail.SmallAvatar));

                    var fullName = detaillist.FirstOrDefault(x => x.AccountItemType == AccountItemType.FullName);
                    if (fullName == null)
                    {
                        fullName = new AccountDetailItem(AccountItemType.FullName, newAccountDetail.FullName);
                        detaillist.Add(fullName);
                    }
                }
                else
                {
                    if (newAccountDetail.Hospital != _accountDetail.Hospital)
                    {
                        detaillist.Add(new AccountDetailItem(AccountItemType.Hospital, newAccountDetail.Hospital));
                    }

                    if (newAccountDetail.Department != _accountDetail.Department)
                    {
                        detaillist.Add(new AccountDetailItem(AccountItemType.Department, newAccountDetail.Department));
                    }

                    if (newAccountDetail.GenderType != _accountDetail.GenderType)
                    {
                        detaillist.Add(new AccountDetailItem(AccountItemType.Gender,
                            newAccountDetail.GenderType.ToString().Translate()));
                    }

                    if (newAccountDetail.NickName != _accountDetail.NickName)
                    {
                        detaillist.Add(new AccountDetailItem(AccountItemType.NickName, newAccountDetail.NickName));
                    }

                    // A change in either the first or the last name reports the combined FullName
                    // value.
                    if (newAccountDetail.LastName != _accountDetail.LastName ||
                        newAccountDetail.FirstName != _accountDetail.FirstName)
                    {
                        var fullName = detaillist.FirstOrDefault(x => x.AccountItemType == AccountItemType.FullName);
                        if (fullName == null)
                        {
                            fullName = new AccountDetailItem(AccountItemType.FullName, newAccountDetail.FullName);
                            detaillist.Add(fullName);
                        }
                    }

                    if (newAccountDetail.Region != _accountDetail.Region)
                    {
                        detaillist.Add(new AccountDetailItem(AccountItemType.Region, newAccountDetail.Region));
                    }

                    // Arrays compare by reference here, so a detail object freshly loaded from the
                    // server always reports a SmallAvatar change.
                    if (newAccountDetail.SmallAvatar != _accountDetail.SmallAvatar)
                    {
                        detaillist.Add(new AccountDetailItem(AccountItemType.SmallAvatar,
                            newAccountDetail.SmallAvatar));
                    }

                    if (newAccountDetail.Name != _accountDetail.Name)
                    {
                        detaillist.Add(new AccountDetailItem(AccountItemType.UserName, newAccountDetail.Name));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get changed account detail failed :{e}");
            }

            _accountDetail = newAccountDetail;
            AccountDetailUpdated?.Invoke(this, new AccountDetailUpdatedArgs(detaillist));
            return detaillist.Count > 0;
        }

        /// <summary>
        /// This helper and the four below swallow store errors after logging them, so the in-memory
        /// state can be ahead of the store.
        /// </summary>
        private void UpdateAccountDetailToLocal(AccountDetail accountDetail)
        {
            try
            {
                _localDataManager?.Store(accountDetail);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Update account info failed :{e}");
            }
        }

        private void UpdateFeaturesToLocal(IList<Feature> features)
        {
            try
            {
                _localDataManager?.StoreMany(features);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Update Features failed :{e}");
            }
        }

        private void DeleteFeaturesFromLocal(IList<Feature> features)
        {
            try
            {
                if (features == null)
                {
                    return;
                }

                _localDataManager?.DeleteMany(features);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Delete Features failed :{e}");
            }
        }

        private void UpdateTerminalsToLocal(IList<TerminalInfo> terminals)
        {
            try
            {
                _localDataManager?.StoreMany(terminals);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Update Terminals failed :{e}");
            }
        }

        private void UpdateOrganizationsToLocal(IList<OrganizationInfo> organizations)
        {
            try
            {
                _localDataManager?.StoreMany(organizations);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Update Organizations failed :{e}");
            }
        }

        /// <summary>
        /// Needs exactly one '|'. For example, "a/1|a/2" gives ["a/1","a/2"], while "a/1" throws
        /// InvalidDataException.
        /// </summary>
        private string[] GetFileTokens(string fileToken)
        {
            var tokens = fileToken.Split('|');
            if (tokens.Length == 2)
            {
                return tokens;
            }
            throw new InvalidDataException("No file tokens in token.");
        }

        /// <summary>
        /// Needs exactly one '/' and returns the part after it. For example, "host/abc" gives
        /// "abc", while "abc" or "h/x/y" throws.
        /// </summary>
        private string GetImageIdFromToken(string urlToken)
        {
            var url = urlToken.Split('/');
            if (url.Length == 2)
            {
                return url[1];
            }
            throw new InvalidDataException("No file token in token.");
        }

        /// <summary>
        /// Changes the held detail in place, field by field. The store and the event are touched
        /// only when at least one field differs; for example, changing only the region stores the
        /// detail and raises one Region item.
        /// </summary>
        private void UpdateAccountdetail(string nickName, GenderType genderType, string region,
            string hospital, string department)
        {
            var detaillist = new List<AccountDetailItem>();
            if (_accountDetail.NickName != nickName)
            {
                _accountDetail.NickName = nickName;
                detaillist.Add(new AccountDetailItem(AccountItemType.NickName, nickName));
            }

            if (_accountDetail.GenderType != genderType)
            {
                _accountDetail.GenderType = genderType;
                detaillist.Add(new AccountDetailItem(AccountItemType.Gender, genderType.ToString().Translate()));
            }

            if (_accountDetail.Region != region)
            {
                _accountDetail.Region = region;
                detaillist.Add(new AccountDetailItem(AccountItemType.Region, region));
            }

            if (_accountDetail.Hospital != hospital)
            {
                _accountDetail.Hospital = hospital;
                detaillist.Add(new AccountDetailItem(AccountItemType.Hospital, hospital));
            }

            if (_accountDetail.Department != department)
            {
                _accountDetail.Department = department;
                detaillist.Add(new AccountDetailItem(AccountItemType.Department, department));
            }

            if (detaillist.Any())
            {
                UpdateAccountDetailToLocal(_accountDetail);
                AccountDetailUpdated?.Invoke(this, new AccountDetailUpdatedArgs(detaillist));
            }
        }

        /// <summary>
        /// Deletes stored organizations whose ids are absent from the new list. It must run while
        /// Organizations still holds the old list. The cast is valid because ToList returns a
        /// List&lt;string&gt;.
        /// </summary>
        private void DeleteOrganizationFromLocalData(List<OrganizationInfo> organizations)
        {
            var newOrganizationIds = organizations.Select(x => x.Id).ToList();
            var deleteIds = Organizations.Where(x => !newOrganizationIds.Contains(x.Id)).Select(x => x.Id);
            _localDataManager.DeleteMany<OrganizationInfo>((IList<string>) deleteIds.ToList());
        }

        /// <summary>
        /// Same rule as for organizations: it must run before _terminals is replaced.
        /// </summary>
        private void DeleteTerminalFromLocalData(List<TerminalInfo> terminlas)
        {
            var newTerminalIds = terminlas.Select(x => x.Id).ToList();
            var deleteIds = Terminals.Where(x => !newTerminalIds.Contains(x.Id)).Select(x => x.Id);
            _localDataManager.DeleteMany<TerminalInfo>((IList<string>) deleteIds.ToList());
        }

        /// <summary>
        /// Copies the new thumbnail into every local group member row belonging to this account, so
        /// cached group views show the new avatar.
        /// </summary>
        private void UpdateGroupsAvatar(byte[] smallAvatar, string accountId)
        {
             var members = _localDataManager.GetMany<LocalTableMember>(m => m.MemberId == accountId).ToList();
            members.ForEach(m =>
            {
                m.SmallAvatar = smallAvatar;
            });

            _localDataManager.StoreMany(members);
        }

        /// <summary>
        /// Clears the lists in place rather than replacing them, so anyone holding the read-only
        /// views sees them empty. _liveTerminals, _accountDetail and _searchWord are kept.
        /// </summary>
        public void ClearCache()
        {
            _features?.Clear();
            ((IList<TerminalInfo>)Terminals)?.Clear();
            ((IList<OrganizationInfo>)Organizations)?.Clear();
            _organizations?.Clear();
            _terminals?.Clear();
        }
    }
}
