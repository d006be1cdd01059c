/*
 * Carries one terminal Id in a dictionary message tagged CheckTerminalOnlineStatusRequest, built
 * either from the Id or by reading the TerminalId element from a received message.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  ///     检查终端在线请求
  /// </summary>
  internal class CheckTerminalOnlineStatusRequest : DictionaryMessage
  {
    public CheckTerminalOnlineStatusRequest(string terminalId) : base(
        LiveVideoTags.CheckTerminalOnlineStatusRequest)
    {
      TerminalId = terminalId;

      AddMessage(LiveVideoTags.TerminalId, new StringElement(TerminalId));
    }

    private CheckTerminalOnlineStatusRequest(Message message) : base(message)
    {
      TerminalId = GetElement<StringElement>(LiveVideoTags.TerminalId).Value;
    }

    /// <summary>
    ///     终端Id
    /// </summary>
    public string TerminalId { get; }

    public static CheckTerminalOnlineStatusRequest Convert(Message message)
    {
      // Only a message with this exact tag is read; any other tag gives null rather than an
      // exception.
      return message.Tag != LiveVideoTags.CheckTerminalOnlineStatusRequest
          ? null
          : new CheckTerminalOnlineStatusRequest(message);
    }
  }
}
