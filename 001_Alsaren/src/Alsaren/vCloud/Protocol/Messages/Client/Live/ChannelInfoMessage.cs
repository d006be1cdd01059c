/*
 * Wraps a channel's Id, link address and description as a dictionary message tagged
 * ChannelInfoMessage. The public constructor sets the properties and writes each one as an element
 * keyed by a LiveVideoTags entry. The private constructor reads the same three tags back from a
 * received Message, and Convert takes that path only when the tag matches.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  ///     通道信息
  /// </summary>
  public class ChannelInfoMessage : DictionaryMessage
  {
    /// <summary>
    ///     链接地址
    /// </summary>
    public string Url { get; }

    /// <summary>
    ///     通道Id
    /// </summary>
    public string Cid { get; }

    /// <summary>
    ///     通道描述
    /// </summary>
    public ChannelDescription ChannelDescription { get; }

    /// <summary>
    ///     通道信息
    /// </summary>
    /// <param name="cid">通道Id</param>
    /// <param name="url">链接地址</param>
    /// <param name="channelDescription">通道描述</param>
    public ChannelInfoMessage(string cid, string url, ChannelDescription channelDescription) : base(
        LiveVideoTags.ChannelInfoMessage)
    {
      Cid = cid;
      Url = url;
      ChannelDescription = channelDescription;

      // These tags must stay the same as the ones read in the message constructor below, since
      // each side finds a value only by its tag.
      AddMessage(LiveVideoTags.Id, new StringElement(Cid));
      AddMessage(LiveVideoTags.Url, new StringElement(Url));
      // The enum travels as its int value and is cast back on read, and C# does not check that the
      // number is a defined member.
      AddMessage(LiveVideoTags.ChannelDescription, new IntegerElement((int) ChannelDescription));
    }

    private ChannelInfoMessage(Message message) : base(message)
    {
      Cid = GetElement<StringElement>(LiveVideoTags.Id).Value;
      Url = GetElement<StringElement>(LiveVideoTags.Url).Value;
      ChannelDescription = (ChannelDescription)GetElement<IntegerElement>(LiveVideoTags.ChannelDescription).Value;
    }

    /// <summary>
    ///     从字典消息转化为<see cref="ChannelInfoMessage" />类型
    /// </summary>
    /// <param name="message">字典消息</param>
    /// <returns>如果成功，则为<see cref="ChannelInfoMessage" />类型，否则为null</returns>
    public static ChannelInfoMessage Convert(Message message)
    {
      // Returns null for any other tag, so callers can try several Convert methods on one message.
      return message.Tag != LiveVideoTags.ChannelInfoMessage ? null : new ChannelInfoMessage(message);
    }
  }
}
