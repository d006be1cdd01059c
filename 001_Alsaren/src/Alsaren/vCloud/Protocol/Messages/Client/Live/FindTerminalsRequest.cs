/*
 * Carries an account Id and a search keyword as UserId and FindString string elements of a message
 * tagged FindTerminalsRequest. The public constructor writes them, and the private one, reached
 * through Convert, reads them back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  ///     查找终端请求
  /// </summary>
  public class FindTerminalsRequest : DictionaryMessage
  {
    /// <summary>
    ///     账户Id
    /// </summary>
    public string UserId { get; }

    /// <summary>
    ///     关键字
    /// </summary>
    public string FindString { get; }

    /// <summary>
    /// 查找终端
    /// </summary>
    /// <param name="userId">账户Id</param>
    /// <param name="findString">关键字</param>
    public FindTerminalsRequest(string userId, string findString) : base(LiveVideoTags.FindTerminalsRequest)
    {
      UserId = userId;
      FindString = findString;
      
      // UserId is written under the same LiveVideoTags.UserId tag that the video open and close
      // requests use, so only the message tag tells these types apart.
      AddMessage(LiveVideoTags.UserId, new StringElement(UserId));
      AddMessage(LiveVideoTags.FindString, new StringElement(FindString));
    }

    private FindTerminalsRequest(Message message) : base(message)
    {
      UserId = GetElement<StringElement>(LiveVideoTags.UserId).Value;
      FindString = GetElement<StringElement>(LiveVideoTags.FindString).Value;
    }

    public static FindTerminalsRequest Convert(Message message)
    {
      return message.Tag != LiveVideoTags.FindTerminalsRequest ? null : new FindTerminalsRequest(message);
    }
  }
}
