/*
 * Describes a request to close a terminal's video for one account, holding the user Id, terminal
 * Id and login source as elements of a message tagged CloseVideoRequest. The public constructor
 * builds it for sending and the private one rebuilds it from a received Message. Convert returns
 * that rebuild or null, depending on the tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  ///     关闭视频请求
  /// </summary>
  public class CloseVideoRequest : DictionaryMessage
  {
    /// <summary>
    ///     终端Id
    /// </summary>
    public string TerminalId { get; }

    /// <summary>
    ///     账户Id
    /// </summary>
    public string UserId { get; }

    /// <summary>
    /// 登录来源
    /// </summary>
    public LoginSource LoginSource { get; }

    /// <summary>
    ///    关闭视频请求
    /// </summary>
    /// <param name="userId">账户Id</param>
    /// <param name="terminalId">终端Id</param>
    /// <param name="loginSource">登录来源</param>
    public CloseVideoRequest(string userId, string terminalId, LoginSource loginSource) : base(
        LiveVideoTags.CloseVideoRequest)
    {
      UserId = userId;
      TerminalId = terminalId;
      LoginSource = loginSource;

      AddMessage(LiveVideoTags.UserId, new StringElement(UserId));
      AddMessage(LiveVideoTags.TerminalId, new StringElement(TerminalId));
      // LoginSource is sent as its int value and the message constructor casts it back, so both
      // sides must use the same enum numbering.
      AddMessage(LiveVideoTags.LoginSource, new IntegerElement((int) LoginSource));
    }

    private CloseVideoRequest(Message message) : base(message)
    {
      UserId = GetElement<StringElement>(LiveVideoTags.UserId).Value;
      TerminalId = GetElement<StringElement>(LiveVideoTags.TerminalId).Value;
      LoginSource = (LoginSource) GetElement<IntegerElement>(LiveVideoTags.LoginSource).Value;
    }

    public static CloseVideoRequest Convert(Message message)
    {
      // A Message tagged OpenVideoRequest gives null here, for example, even though it carries the
      // same three elements.
      return message.Tag != LiveVideoTags.CloseVideoRequest ? null : new CloseVideoRequest(message);
    }
  }
}
