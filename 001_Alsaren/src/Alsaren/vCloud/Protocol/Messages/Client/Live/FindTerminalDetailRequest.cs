/*
 * Asks for one terminal's details by Id, using a message tagged FindTerminalDetailRequest that
 * holds a single TerminalId string element.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  ///     根据终端Id查找终端
  /// </summary>
  internal class FindTerminalDetailRequest : DictionaryMessage
  {
    public FindTerminalDetailRequest(string terminalId) : base(LiveVideoTags.FindTerminalDetailRequest)
    {
      TerminalId = terminalId;

      AddMessage(LiveVideoTags.TerminalId, new StringElement(TerminalId));
    }

    /// <summary>
    /// This constructor is public, so callers can bypass Convert and read the element without the
    /// tag check.
    /// </summary>
    public FindTerminalDetailRequest(Message message) : base(message)
    {
      TerminalId = GetElement<StringElement>(LiveVideoTags.TerminalId).Value;
    }

    /// <summary>
    ///     终端Id
    /// </summary>
    public string TerminalId { get; }
    
    public static FindTerminalDetailRequest Convert(Message message)
    {
      return message.Tag != LiveVideoTags.FindTerminalDetailRequest ? null : new FindTerminalDetailRequest(message);
    }
  }
}
