/*
 * Requests that a terminal's video be opened for an account, carrying the user Id, terminal Id and
 * login source in a message tagged OpenVideoRequest. Its layout matches CloseVideoRequest element
 * for element, so only the message tag tells the two apart. Convert returns null unless the tag is
 * OpenVideoRequest.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  ///     开启视频请求
  /// </summary>
  public class OpenVideoRequest : DictionaryMessage
  {
    /// <summary>
    ///     客户端Id
    /// </summary>
    public string UserId { get; }

    /// <summary>
    ///     终端Id
    /// </summary>
    public string TerminalId { get; }

    /// <summary>
    /// 登录来源
    /// </summary>
    public LoginSource Source { get; }

    /// <summary>
    ///     开启视频请求
    /// </summary>
    /// <param name="userId">账户Id</param>
    /// <param name="terminalId">终端Id</param>
    /// <param name="source">登录来源</param>
    public OpenVideoRequest(string userId, string terminalId, LoginSource source) : base(
        LiveVideoTags.OpenVideoRequest)
    {
      UserId = userId;
      TerminalId = terminalId;
      Source = source;
      
      AddMessage(LiveVideoTags.UserId, new StringElement(UserId));
      AddMessage(LiveVideoTags.TerminalId, new StringElement(TerminalId));
      // Source is written under the LoginSource tag as an int and cast back to LoginSource on
      // read, with no check that the number is a defined member.
      AddMessage(LiveVideoTags.LoginSource, new IntegerElement((int) Source));
    }

    private OpenVideoRequest(Message message) : base(message)
    {
      UserId = GetElement<StringElement>(LiveVideoTags.UserId).Value;
      TerminalId = GetElement<StringElement>(LiveVideoTags.TerminalId).Value;
      Source = (LoginSource)GetElement<IntegerElement>(LiveVideoTags.LoginSource).Value;
    }

    public static OpenVideoRequest Convert(Message message)
    {
      return message.Tag != LiveVideoTags.OpenVideoRequest ? null : new OpenVideoRequest(message);
    }
  }
}
