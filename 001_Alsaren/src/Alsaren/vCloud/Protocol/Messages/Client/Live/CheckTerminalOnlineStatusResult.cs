/*
 * Carries a TerminalOnlineStatus value, stored as an IntegerElement under the TerminalOnlineStatus
 * tag, in a message tagged CheckTerminalOnlineStatusResult.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  ///     检查终端在线状态返回
  /// </summary>
  internal class CheckTerminalOnlineStatusResult : DictionaryMessage
  {
    public CheckTerminalOnlineStatusResult(TerminalOnlineStatus status) : base(
        LiveVideoTags.CheckTerminalOnlineStatusResult)
    {
      Status = status;
      AddMessage(LiveVideoTags.TerminalOnlineStatus, new IntegerElement((int) Status));
    }

    private CheckTerminalOnlineStatusResult(Message message) : base(message)
    {
      // The stored integer is cast straight back to TerminalOnlineStatus, and an int outside the
      // defined members still casts and is not rejected here.
      Status = (TerminalOnlineStatus) GetElement<IntegerElement>(LiveVideoTags.TerminalOnlineStatus).Value;
    }

    /// <summary>
    ///     状态
    /// </summary>
    public TerminalOnlineStatus Status { get; }

    public static CheckTerminalOnlineStatusResult Convert(Message message)
    {
      return message.Tag != LiveVideoTags.CheckTerminalOnlineStatusResult
          ? null
          : new CheckTerminalOnlineStatusResult(message);
    }
  }
}
