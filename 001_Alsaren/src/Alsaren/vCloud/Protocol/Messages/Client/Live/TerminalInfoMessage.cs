/*
 * Describes one terminal record with thirteen fields, among them Ids, names, organization data,
 * creation time, deletion and online flags, a file token and live support. The value constructor
 * writes every field as a typed element (StringElement, DateTimeElement or BoolElement), each
 * under its own LiveVideoTags entry. The private constructor reads the same tags back with the
 * same element types. FindTerminalsResult stores these messages in its list and rebuilds them
 * through Convert.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  /// The message's own tag is TerminalInfoMessage, which is what Convert checks when entries of a
  /// FindTerminalsResult list are read back.
  /// </summary>
  public class TerminalInfoMessage : DictionaryMessage
  {
    /// <summary>
    /// Written under the same LiveVideoTags.Id tag that ChannelInfoMessage uses for its channel Id.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    ///     描述
    /// </summary>
    public string Description { get; }

    /// <summary>
    ///     创建时间
    /// </summary>
    public DateTime CreateTime { get; }

    /// <summary>
    ///     是否已删除
    /// </summary>
    public bool IsDeleted { get; }

    /// <summary>
    ///     终端是否在线
    /// </summary>
    public bool TerminalIsOnline { get; }

    /// <summary>
    ///     组织描述
    /// </summary>
    public string OrganizationDescription { get; }

    /// <summary>
    ///     终端型号
    /// </summary>
    public string TerminalModel { get; }

    /// <summary>
    ///     组织Id
    /// </summary>
    public string OrganizationId { get; }

    /// <summary>
    ///     终端名称
    /// </summary>
    public string TerminalName { get; }

    /// <summary>
    ///     文件Token
    /// </summary>
    public string FileToken { get; }

    /// <summary>
    ///     组织名称
    /// </summary>
    public string OrganizationName { get; }

    /// <summary>
    ///     创建者账户Id
    /// </summary>
    public string CreatorUserId { get; }

    /// <summary>
    ///     终端是否支持直播
    /// </summary>
    public bool SupportLive { get; }

    /// <summary>
    /// There are thirteen positional arguments, several of them adjacent strings or bools, so
    /// swapping two of the same type compiles and puts values under the wrong tags.
    /// </summary>
    public TerminalInfoMessage(string id, string description, DateTime createTime, bool isDeleted,
      bool terminalIsOnline, string organizationDescription, string terminalModel, string organizationId,
      string terminalName, string fileToken, string organizationName, string creatorUserId, bool supportLive) : base(
        LiveVideoTags.TerminalInfoMessage)
    {
      Id = id;
      Description = description;
      CreateTime = createTime;
      IsDeleted = isDeleted;
      TerminalIsOnline = terminalIsOnline;
      OrganizationDescription = organizationDescription;
      TerminalModel = terminalModel;
      OrganizationId = organizationId;
      TerminalName = terminalName;
      FileToken = fileToken;
      OrganizationName = organizationName;
      CreatorUserId = creatorUserId;
      SupportLive = supportLive;

      AddMessage(LiveVideoTags.Id, new StringElement(Id));
      AddMessage(LiveVideoTags.Description, new StringElement(Description));
      // CreateTime goes in a DateTimeElement, the only element of that type in these messages, and
      // is read back with GetElement<DateTimeElement>.
      AddMessage(LiveVideoTags.CreateTime, new DateTimeElement(CreateTime));
      AddMessage(LiveVideoTags.IsDeleted, new BoolElement(IsDeleted));
      AddMessage(LiveVideoTags.TerminalIsOnline, new BoolElement(TerminalIsOnline));
      AddMessage(LiveVideoTags.OrganizationDescription, new StringElement(organizationDescription));
      AddMessage(LiveVideoTags.TerminalModel, new StringElement(TerminalModel));
      AddMessage(LiveVideoTags.OrganizationId, new StringElement(OrganizationId));
      AddMessage(LiveVideoTags.TerminalName, new StringElement(TerminalName));
      AddMessage(LiveVideoTags.FileToken, new StringElement(FileToken));
      AddMessage(LiveVideoTags.OrganizationName, new StringElement(OrganizationName));
      AddMessage(LiveVideoTags.CreatorUserId, new StringElement(CreatorUserId));
      AddMessage(LiveVideoTags.SupportLive, new BoolElement(SupportLive));
    }

    /// <summary>
    /// Reads each element with the same type it was written as; asking for a different element type
    /// for a tag, such as IntegerElement for IsDeleted, would not match what the sender wrote.
    /// </summary>
    private TerminalInfoMessage(Message message) : base(message)
    {
      Id = GetElement<StringElement>(LiveVideoTags.Id).Value;
      Description = GetElement<StringElement>(LiveVideoTags.Description).Value;
      CreateTime = GetElement<DateTimeElement>(LiveVideoTags.CreateTime).Value;
      IsDeleted = GetElement<BoolElement>(LiveVideoTags.IsDeleted).Value;
      TerminalIsOnline = GetElement<BoolElement>(LiveVideoTags.TerminalIsOnline).Value;
      OrganizationDescription = GetElement<StringElement>(LiveVideoTags.OrganizationDescription).Value;
      TerminalModel = GetElement<StringElement>(LiveVideoTags.TerminalModel).Value;
      OrganizationId = GetElement<StringElement>(LiveVideoTags.OrganizationId).Value;
      TerminalName = GetElement<StringElement>(LiveVideoTags.TerminalName).Value;
      FileToken = GetElement<StringElement>(LiveVideoTags.FileToken).Value;
      OrganizationName = GetElement<StringElement>(LiveVideoTags.OrganizationName).Value;
      CreatorUserId = GetElement<StringElement>(LiveVideoTags.CreatorUserId).Value;
      SupportLive = GetElement<BoolElement>(LiveVideoTags.SupportLive).Value;
    }

    /// <summary>
    /// Called by FindTerminalsResult.EntityMessages for every list entry, where an entry with
    /// another tag becomes null.
    /// </summary>
    public static TerminalInfoMessage Convert(Message message)
    {
      return message.Tag != LiveVideoTags.TerminalInfoMessage ? null : new TerminalInfoMessage(message);
    }
  }
}
