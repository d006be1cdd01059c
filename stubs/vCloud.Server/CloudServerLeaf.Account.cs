// Stand-in for the cloud server's side of one client connection (the server is not in the sources): one's password and
// avatar, one's terminals (removed, added with an organisation, assigned by name), the grades and comments on exam data,
// and the upgrade file server's comparison of an install with the newest package, answered from the data folder.
using System;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDataComments;
using Alsaren.vCloud.Protocol.Messages.Common;
using Alsaren.vCloud.Protocol.Messages.Upgrade;
using Newtonsoft.Json;
using vCloud.Windows.Utilities;

namespace vCloud.Server
{
    internal partial class CloudServerLeaf
    {
        /// <summary>
        /// The upgrade file server's comparison, asked on a connection that does not log on: the newest PC client
        /// package's files against the install the client lists (the client's own comparison: a file missing or
        /// different there is to add, one the package lacks to remove), each file then fetched by its MD5 code.
        /// </summary>
        private Message AnswerUpgradeFiles(Message m)
        {
            if (!(CompareFileVersionsRequest.Convert(m) is CompareFileVersionsRequest compare)) return null;
            var package = JsonConvert.SerializeObject(Data.StorePackageFiles(UpgradePlatform.PC, UpgradeType.Client));
            var install = string.IsNullOrEmpty(compare.CompareRequestData) ? "{}" : compare.CompareRequestData;
            return new CompareFileVersionsResult(JsonConvert.SerializeObject(new UpgradeFilePathReader().DiffReaderJson(package, install)));
        }

        /// <summary>
        /// A logged-on account's password, avatar, terminals and comments on exam data; null for any other request.
        /// </summary>
        private Message AnswerAccount(Message m)
        {
            var me = Me;
            if (ChangePasswordRequest.Convert(m) is ChangePasswordRequest password)
            {
                if (me.Password != password.OriginalPassword) return new OriginalPasswordErrorResult();
                me.Password = password.Password;
                Data.SaveAccounts();
                return CCR.OK;
            }
            if (ChangeHeadImageRequest.Convert(m) is ChangeHeadImageRequest avatar)
            {
                me.SmallAvatar = avatar.SmallHeadImage;
                me.Avatar = avatar.HeadImage;
                Data.SaveAccounts();
                return CCR.OK;
            }
            if (DeleteUserTerminalRequest.Convert(m) is DeleteUserTerminalRequest delete)
            {
                if (!me.Terminals.Remove(delete.TerminalId)) return new ErrorResult(1, "Terminal not assigned.");
                Data.SaveAccounts();
                return CCR.OK;
            }
            if (FindOrganizationInfosRequest.Convert(m) is FindOrganizationInfosRequest organizations)
            {
                return new FindOrganizationInfosResult(Data.Organizations.Where(o => o.Country == organizations.CountryName
                    && o.Province == organizations.ProvinceName && o.City == organizations.CityName).Select(o => new OrganBaseInfoMessage(o.Id, o.Name, o.Description)));
            }
            if (FindTerminalByNameRequest.Convert(m) is FindTerminalByNameRequest find)
            {
                var t = Data.Terminals.FirstOrDefault(x => x.Name == find.TerminalName);
                return t == null ? new ErrorResult(1, "Terminal not found.") : new FindTerminalByNameResult(new TerminalMessage(t.Id, t.Description,
                    t.CreateTime, t.Name, string.Empty, t.Model, t.OrganizationId, t.OrganizationName, t.OrganizationDescription, t.SupportLive, t.FileToken, t.AdminId));
            }
            if (AssignUserTerminalByNameRequest.Convert(m) is AssignUserTerminalByNameRequest assign)
            {
                var t = Data.Terminals.FirstOrDefault(x => x.Name == assign.TerminalName);
                if (t == null) return new ErrorResult(1, "Terminal not found.");
                if (t.Password != assign.TerminalPassword) return CCR.TerminalPassordWrong;
                if (!me.Terminals.Contains(t.Id)) me.Terminals.Add(t.Id);
                Data.SaveAccounts();
                return CCR.OK;
            }
            if (ChangeTerminalCoverRequest.Convert(m) is ChangeTerminalCoverRequest cover)
            {
                var t = Data.Terminals.FirstOrDefault(x => x.Id == cover.TerminalId && me.Terminals.Contains(x.Id));
                if (t == null) return new ErrorResult(1, "Terminal not found.");
                t.FileToken = cover.FileToken ?? string.Empty;
                Data.SaveTerminals();
                return CCR.OK;
            }
            if (AddTerminalWithOrganizationIdRequest.Convert(m) is AddTerminalWithOrganizationIdRequest add)
            {
                var organization = Data.Organizations.FirstOrDefault(o => o.Id == add.OrganizationId);
                return organization == null ? new ErrorResult(1, "Organization not found.")
                    : AddTerminal(add.TerminalName, add.TerminalModel, add.TerminalPassword, add.Description, add.IsLive, add.FileToken, organization);
            }
            if (AddTerminalWithNewOrganizationRequest.Convert(m) is AddTerminalWithNewOrganizationRequest addNew)
            {
                if (Data.Organizations.Any(o => o.Name == addNew.OrganizationName)) return new DuplicatedOrganizationNameResult();
                return AddTerminal(addNew.TerminalName, addNew.TerminalModel, addNew.TerminalPassword, addNew.Description, addNew.IsLive, addNew.FileToken, new Organization
                {
                    Id = Guid.NewGuid().ToString("N"), Name = addNew.OrganizationName, Description = addNew.OrganizationDescription,
                    Country = addNew.CountryName, Province = addNew.ProvinceName, City = addNew.CityName
                });
            }
            if (AddRecordDataCommentRequest.Convert(m) is AddRecordDataCommentRequest comment)
            {
                var data = Data.Records.SelectMany(r => r.Datas).FirstOrDefault(d => d.Id == comment.TerminalDataId);
                if (data == null) return new ErrorResult(1, "Record data not found.");
                var now = DateTime.UtcNow;
                var added = new DataComment { Id = Guid.NewGuid().ToString("N"), CreatorId = AccountId, Score = comment.Score, Description = comment.Description, CreateTime = now, ModifyTime = now };
                data.Comments.Add(added);
                Data.SaveRecords();
                return new AddRecordDataCommentSuccess(CommentOf(added));
            }
            if (UpdateRecordDataCommentRequest.Convert(m) is UpdateRecordDataCommentRequest update)
            {
                var mine = Data.Records.SelectMany(r => r.Datas).SelectMany(d => d.Comments).FirstOrDefault(c => c.Id == update.TerminalDataCommentId && c.CreatorId == AccountId);
                if (mine == null) return new ErrorResult(1, "Comment not found.");
                mine.Score = update.Score;
                mine.Description = update.Description;
                mine.ModifyTime = DateTime.UtcNow;
                Data.SaveRecords();
                return new UpdateRecordDataCommentSuccess(mine.ModifyTime);
            }
            return null;
        }

        /// <summary>
        /// A new terminal, of the account that adds it, with its cover's file token, in the organisation given (kept, if new); a name taken is refused.
        /// </summary>
        private Message AddTerminal(string name, string model, string password, string description, bool live, string fileToken, Organization organization)
        {
            if (Data.Terminals.Any(t => t.Name == name)) return CCR.TerminalExist;
            if (!Data.Organizations.Contains(organization))
            {
                Data.Organizations.Add(organization);
                Data.SaveOrganizations();
            }
            var terminal = new Terminal
            {
                Id = Guid.NewGuid().ToString("N"), Name = name, Model = model, Password = password, Description = description, SupportLive = live,
                OrganizationId = organization.Id, OrganizationName = organization.Name, OrganizationDescription = organization.Description,
                AdminId = AccountId, CreateTime = DateTime.UtcNow, FileToken = fileToken ?? string.Empty
            };
            Data.Terminals.Add(terminal);
            Me.Terminals.Add(terminal.Id);
            Data.SaveTerminals();
            Data.SaveAccounts();
            return new AddTerminalResult(terminal.Id, organization.Id);
        }

        /// <summary>
        /// A comment as the record's data lists it, its creator the account that wrote it.
        /// </summary>
        private ImageCommentMessage CommentOf(DataComment c)
        {
            var creator = Data.Accounts.FirstOrDefault(a => a.Id == c.CreatorId);
            return new ImageCommentMessage(c.Id, c.Description, c.Score, c.ModifyTime, c.CreateTime, new UserInfoMessage(c.CreatorId, creator?.Name ?? string.Empty));
        }
    }
}
