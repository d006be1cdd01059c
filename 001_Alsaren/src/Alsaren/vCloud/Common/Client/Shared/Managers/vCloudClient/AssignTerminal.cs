/*
 * Manages which terminals the account is assigned to, over one client leaf connection. Server
 * notifications become .NET events, and request/reply exchanges become async methods that return
 * result enums. Initialize must run first: it stores the account id that the requests carry and
 * subscribes to the leaf's incoming messages, and Dispose undoes both. Each request method sends
 * one message, decodes the reply with the protocol type's Convert, and maps recognised codes to an
 * outcome. Any other reply becomes a failure or an empty result. The storage server address is
 * fetched once, on demand, and cached for cover uploads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;
using Alsaren.vCloud.Common.Storage;
using Alsaren.vCloud.Protocol.Messages.Admin;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;
using TerminalChangeNotification = Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl.TerminalChangeNotification;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    public class AssignTerminal : IAssignTerminal
    {
        /// <summary>
        /// Sent with the add, assign and delete requests; Dispose resets it to empty.
        /// </summary>
        private string _accountId;
        /// <summary>
        /// Cached storage server address; it stays empty until the first upload asks the server for
        /// it.
        /// </summary>
        private string _storageUrl;
        /// <summary>
        /// Used both to send requests and to receive notifications; null before Initialize and
        /// after Dispose.
        /// </summary>
        private ClientLeaf _clientLeaf;

        #region Event
        /// <summary>
        /// Raised with the whole terminal and organization lists when the server pushes an
        /// assignment notification.
        /// </summary>
        public event EventHandler<AssignUserTerminalsByAdminArgs> AssignUserTerminalsChanged;
        /// <summary>
        /// Raised for one terminal, with the notification's IsAdd flag telling whether it was added
        /// or removed.
        /// </summary>
        public event EventHandler<Interfaces.Data.AssignTerminal.AssignTerminalChangedArgs> AssignTerminalChanged;
        #endregion

        public void Initialize(string accountId, ClientLeaf clientLeaf)
        {
            _accountId = accountId;
            _clientLeaf = clientLeaf;

            // Without this subscription neither event fires; Dispose removes the same handler from
            // the same leaf.
            _clientLeaf.MessageArrived += OnMessageArrived;
        }

        /// <summary>
        /// Each incoming message is tried against both notification types in turn. Convert returns
        /// null for other kinds, so unrelated messages get no reply and no event.
        /// </summary>
        private void OnMessageArrived(object sender, MessageArrivedEventArgs e)
        {
            var msg1 = AssignUserTerminalsNotification.Convert(e.Message);
            if (msg1 != null)
            {
                // OK is sent before anything is built, so the server is acknowledged even when no
                // event follows.
                e.Reply(CCR.OK);

                var terminalInfos = new List<TerminalInfo>();
                var organInfos = new List<OrganizationInfo>();
                var terminalMessages = msg1.TerminalMessages;
                var organMessages = msg1.OrganizationMessages;
                // If the notification has no terminal list, no event is raised, not even for
                // organizations.
                if (terminalMessages != null)
                {
                    foreach (var item in terminalMessages)
                    {
                        var info = new TerminalInfo(item.Id, item.Description, item.TerminalIsOnline, item.TerminalName,
                            item.TerminalModel, item.OrganizationId, item.OrganizationDescription, item.FileToken, item.OrganizationName, item.CreatorUserId, item.SupportLive, item.CreateTime);
                        terminalInfos.Add(info);
                    }

                    foreach (var item in organMessages)
                    {
                        // Only id, description and name come from the notification; the other
                        // three organization fields are empty strings.
                        var info = new OrganizationInfo(item.OrganizationId, item.Description, string.Empty, string.Empty, item.Name, string.Empty);
                        organInfos.Add(info);
                    }

                    AssignUserTerminalsChanged?.Invoke(this, new AssignUserTerminalsByAdminArgs(terminalInfos, organInfos));
                }
            }

            var msg2 = TerminalChangeNotification.Convert(e.Message);
            if (msg2 != null)
            {
                e.Reply(CCR.OK);

                var item = msg2.Terminal;
                // Online is fixed to false here, whereas the assignment notification passes each
                // terminal's own online state.
                var info = new TerminalInfo(item.Id, item.Description, false, item.Name,
                    item.Model, item.OrganizationId, item.OrganizationDescription, item.FileToken, item.OrganizationName, item.CreatorUserId, item.SupportLive, item.CreateTime);
                var organInfo = new OrganizationInfo(item.OrganizationId, item.OrganizationDescription, string.Empty,
                    string.Empty, item.OrganizationName, string.Empty);
                var isAdd = msg2.IsAdd;
                AssignTerminalChanged?.Invoke(this, new Interfaces.Data.AssignTerminal.AssignTerminalChangedArgs(isAdd, info, organInfo));
            }
        }

        /// <summary>
        /// Uses the address the caller passes, not the cached _storageUrl, and builds a new TCP
        /// creator on each call.
        /// </summary>
        public async Task<byte[]> GetCoverImageAsync(string storageUrl, string fileId)
        {
            return await StorageHelper.GetFileAsync(new TcpCreator(storageUrl), fileId, null, null);
        }

        /// <summary>
        /// The server is asked only while _storageUrl is null or empty. A failed query throws and
        /// leaves the cache empty, so the next call asks again.
        /// </summary>
        private string GetStorageURL()
        {
            if (string.IsNullOrEmpty(_storageUrl))
            {
                _storageUrl = GetStorageServerUrlAsync();
            }

            return _storageUrl;
        }

        private string GetStorageServerUrlAsync()
        {
            var request = new GetStorageURLRequest();
            // Send, unlike SendAsync, makes the calling thread wait for the reply; a reply that is
            // not a storage URL result ends in InvalidOperationException.
            var msg = _clientLeaf.Send(request);
            var result = GetStorageURLResult.Convert(msg);

            if (result != null)
            {
                return result.StorageUrl;
            }
            else
            {
                throw new InvalidOperationException("GetStorageServerUrl failed");
            }
        }

        /// <summary>
        /// Exist carries the terminal and its organization. A null reply, an unrecognised reply or
        /// a result without a terminal gives NotExist, and any exception gives RequestTimeOut.
        /// </summary>
        public async Task<CheckTerminalResultInfo> CheckTerminalIsExistAsync(string terminalName)
        {
            try
            {
                var request = new FindTerminalByNameRequest(terminalName);
                var msg = await _clientLeaf.SendAsync(request);

                if (msg != null)
                {
                    var result = FindTerminalByNameResult.Convert(msg);
                    if (result != null)
                    {
                        var terminalMsg = result.Termianl;
                        if (terminalMsg != null)
                        {
                            var terminalInfo = new TerminalInfo(terminalMsg.Id, terminalMsg.Description, false, terminalMsg.Name,
                                terminalMsg.Model, terminalMsg.OrganizationId, terminalMsg.OrganizationDescription, terminalMsg.FileToken, terminalMsg.OrganizationName, terminalMsg.CreatorUserId, terminalMsg.SupportLive, terminalMsg.CreateTime);
                            var organInfo = new OrganizationInfo(terminalMsg.OrganizationId, terminalMsg.OrganizationDescription,
                                string.Empty, string.Empty, terminalMsg.OrganizationName, string.Empty);
                            return new CheckTerminalResultInfo(CheckResult.Exist, terminalInfo, organInfo);
                        }
                    }
                }

                return new CheckTerminalResultInfo(CheckResult.NotExist);
            }
            catch
            {
                return new CheckTerminalResultInfo(CheckResult.RequestTimeOut);
            }
        }

        public async Task<AddTerminalResultInfo> AddNewTerminalAsync(NewTerminalInfo info, string fileToken)
        {
            try
            {
                Message msg;

                // A blank or whitespace OrganizationId sends the second request, which creates the
                // organization from its name, description and country, province and city.
                if (!string.IsNullOrWhiteSpace(info.OrganizationId))
                {
                    var request = new AddTerminalWithOrganizationIdRequest(_accountId, info.TerminalName, info.TerminalModel, info.TerminalPassword, info.OrganizationId,
                        info.TermianlDescription, fileToken, info.SupportLive);
                    msg = await _clientLeaf.SendAsync(request);
                }
                else
                {
                    var request = new AddTerminalWithNewOrganizationRequest(_accountId, info.TerminalName, info.TerminalModel,
                        info.TerminalPassword, info.OrganizationName, info.OrganizationDescription, info.CountryName, info.ProvinceName,
                        info.CityName, info.TermianlDescription, fileToken, info.SupportLive);
                    msg = await _clientLeaf.SendAsync(request);
                }

                if (msg != null)
                {
                    // Decoding order: a successful AddTerminalResult first, then plain result
                    // codes, then the duplicate-name result. Anything else falls through to Fail.
                    var result = AddTerminalResult.Convert(msg);
                    if (result != null)
                    {
                        // The file token the caller passed is returned as is, not read from the
                        // reply.
                        return new AddTerminalResultInfo(AssignResult.Success, result.TermianlId, result.OrganizationId, fileToken);
                    }
                    else
                    {
                        var resultMsg = ResultMessage.Convert(msg);

                        if (resultMsg == CCR.TerminalExist)
                        {
                            return new AddTerminalResultInfo(AssignResult.TerminalExist, "", "", "");
                        }
                        else if (resultMsg == CCR.ExccedMaxRegisterTerminalNumber)
                        {
                            return new AddTerminalResultInfo(AssignResult.ExccedMaxRegisterTerminalCount, "", "", "");
                        }
                        else
                        {
                            var nameResult = DuplicatedOrganizationNameResult.Convert(msg);
                            if (nameResult != null)
                            {
                                return new AddTerminalResultInfo(AssignResult.DuplicatedOrganizationName, "", "", "");
                            }
                        }
                    }
                }

                return new AddTerminalResultInfo(AssignResult.Fail, "", "", "");
            }
            catch
            {
                return new AddTerminalResultInfo(AssignResult.RequestTimeOut, "", "", "");
            }
        }

        /// <summary>
        /// CCR.OK gives Success and the wrong-password code gives WrongPassword. Any other code or
        /// a null reply gives Fail, and any exception gives RequestTimeOut.
        /// </summary>
        public async Task<AssignResult> AssignTerminalAsync(string terminalName, string terminalPassword)
        {
            try
            {
                var request = new AssignUserTerminalByNameRequest(_accountId, terminalName, terminalPassword);
                var msg = await _clientLeaf.SendAsync(request);
                if (msg != null)
                {
                    var resultMsg = ResultMessage.Convert(msg);

                    if (resultMsg == CCR.OK)
                    {
                        return AssignResult.Success;
                    }
                    else if (resultMsg == CCR.TerminalPassordWrong)
                    {
                        return AssignResult.WrongPassword;
                    }
                }

                return AssignResult.Fail;
            }
            catch
            {
                return AssignResult.RequestTimeOut;
            }
        }

        /// <summary>
        /// Same mapping as AssignTerminalAsync, except that the server's TerminalExist code becomes
        /// AssignResult.TerminalExist.
        /// </summary>
        public async Task<AssignResult> AssignTerminalByUniqueIdAsync(string uniqueId)
        {
            try
            {
                var msg = await _clientLeaf.SendAsync(new AssignUserTerminalByUniqueIdRequest(_accountId, uniqueId));
                if (msg != null)
                {
                    var resultMsg = ResultMessage.Convert(msg);
                    if (resultMsg == CCR.OK)
                    {
                        return AssignResult.Success;
                    }
                    else if (resultMsg == CCR.TerminalExist)
                    {
                        return AssignResult.TerminalExist;
                    }
                }

                return AssignResult.Fail;
            }
            catch
            {
                return AssignResult.RequestTimeOut;
            }
        }

        /// <summary>
        /// There is no try/catch, so send failures reach the caller as exceptions; false means a
        /// null reply or a non-OK code.
        /// </summary>
        public async Task<bool> DeleteTerminalAsync(string terminalId)
        {
            var request = new DeleteUserTerminalRequest(_accountId, terminalId);
            var msg = await _clientLeaf.SendAsync(request);
            if (msg != null)
            {
                var resultMsg = ResultMessage.Convert(msg);

                if (resultMsg == CCR.OK)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Also without try/catch. On success the result is a deferred Select over the reply's
        /// list, so OrganizationInfo objects are rebuilt on each enumeration; otherwise an empty
        /// array is returned.
        /// </summary>
        public async Task<IEnumerable<OrganizationInfo>> GetOrganizationInfosAsync(string countryName, string provinceName, string cityName)
        {
            var request = new FindOrganizationInfosRequest(countryName, provinceName, cityName);
            var msg = await _clientLeaf.SendAsync(request);
            if (msg != null)
            {
                var result = FindOrganizationInfosResult.Convert(msg);
                if (result != null)
                {
                    return result.OrganizationInfos.Select(x => new OrganizationInfo(x.OrganizationId, x.Description, string.Empty, string.Empty, x.Name, string.Empty));
                }
            }

            return new OrganizationInfo[] {};
        }

        public async Task<string> UploadCoverImageAsync(byte[] imageData)
        {
            // Null or zero-length data returns string.Empty without contacting any server.
            if (imageData != null && imageData.Any())
            {
                // The first upload may wait on a storage URL request and throws if the server does
                // not supply one.
                _storageUrl = GetStorageURL();
                return await StorageHelper.UploadFileAsync(new TcpCreator(_storageUrl), imageData, null, null);
            }

            return string.Empty;
        }

        /// <summary>
        /// Sends no account id. As with delete, exceptions propagate, and a null or non-OK reply
        /// gives false.
        /// </summary>
        public async Task<bool> UpdateTermianlCoverFileTokenAsync(string terminalId, string fileToken)
        {
            var msg = await _clientLeaf.SendAsync(new ChangeTerminalCoverRequest(terminalId, fileToken));
            if (msg != null)
            {
                var resultMsg = ResultMessage.Convert(msg);

                if (resultMsg == CCR.OK)
                {
                    return true;
                }
            }

            return false;
        }
        #region IDisposable
        /// <summary>
        /// Clears the stored account and leaf and removes the MessageArrived subscription from
        /// the leaf.
        /// </summary>
        public void Dispose()
        {
            // The null check lets Dispose run before Initialize or a second time without failing.
            if (_clientLeaf != null)
            {
                _clientLeaf.MessageArrived -= OnMessageArrived;
            }
            _accountId = string.Empty;
            _clientLeaf = null;
        }
        #endregion
    }
}
