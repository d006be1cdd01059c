/*
 * Holds terminal records in one ListElement under the Terminals tag of a message tagged
 * FindTerminalsResult. Add appends TerminalInfoMessage entries, and EntityMessages turns the
 * stored entries back into that type.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  ///     查找终端返回
  /// </summary>
  public class FindTerminalsResult : DictionaryMessage
  {
    private readonly ListElement _terminals;

    /// <summary>
    ///     终端信息列表
    /// </summary>
    public IReadOnlyList<TerminalInfoMessage> EntityMessages
    {
      get
      {
        // Builds a fresh list on each read by passing every entry through
        // TerminalInfoMessage.Convert, so an entry with another tag shows up as null.
        return new List<TerminalInfoMessage>(_terminals.Value.Select(TerminalInfoMessage.Convert).ToList());
      }
    }

    /// <summary>
    ///     查找终端返回
    /// </summary>
    public FindTerminalsResult() : base(LiveVideoTags.FindTerminalsResult)
    {
      _terminals = new ListElement();

      AddMessage(LiveVideoTags.Terminals, _terminals);
    }

    private FindTerminalsResult(Message message) : base(message)
    {
      _terminals = GetElement<ListElement>(LiveVideoTags.Terminals);
    }

    /// <summary>
    ///     添加终端
    /// </summary>
    /// <param name="terminalInfoMessage"></param>
    public void Add(TerminalInfoMessage terminalInfoMessage)
    {
      // Appends to _terminals; a result with no Add calls carries a list element with no entries.
      _terminals.AddMessage(terminalInfoMessage);
    }

    public static FindTerminalsResult Convert(Message message)
    {
      return message.Tag != LiveVideoTags.FindTerminalsResult ? null : new FindTerminalsResult(message);
    }
  }
}
