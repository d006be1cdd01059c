/*
 * Returns the details of one terminal as seven elements of a message tagged
 * FindTerminalDetailResult: name, model, description, organization description, city, province and
 * an online flag. The value constructor stores and writes them. The Message constructor reads the
 * same seven tags back, six as StringElement and the online flag as BoolElement.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
  /// <summary>
  ///     根据终端Id查找终端返回
  /// </summary>
  internal class FindTerminalDetailResult : DictionaryMessage
  {
    public string TerminalName { get; }

    public string TerminalModel { get; }

    public string TerminalDescription { get; }

    /// <summary>
    /// Carried as a BoolElement under the TerminalIsOnline tag, not as a TerminalOnlineStatus value
    /// as in CheckTerminalOnlineStatusResult.
    /// </summary>
    public bool TerminalIsOnline { get; }

    public string OrganizationDescription { get; }

    public string CityName { get; }

    public string ProvinceName { get; }

    /// <summary>
    /// terminalIsOnline is the last parameter, after the three location strings, so call sites that
    /// pass positional arguments must keep that order.
    /// </summary>
    public FindTerminalDetailResult(string terminalName, string terminalModel, string terminalDescription,
      string organizationDescription, string cityName, string provinceName, bool terminalIsOnline) : base(
        LiveVideoTags.FindTerminalDetailResult)
    {
      TerminalName = terminalName;
      TerminalModel = terminalModel;
      TerminalDescription = terminalDescription;
      OrganizationDescription = organizationDescription;
      CityName = cityName;
      ProvinceName = provinceName;
      TerminalIsOnline = terminalIsOnline;

      AddMessage(LiveVideoTags.TerminalName, new StringElement(TerminalName));
      AddMessage(LiveVideoTags.TerminalModel, new StringElement(TerminalModel));
      AddMessage(LiveVideoTags.TerminalDescription, new StringElement(TerminalDescription));
      AddMessage(LiveVideoTags.OrganizationDescription, new StringElement(OrganizationDescription));
      AddMessage(LiveVideoTags.CityName, new StringElement(CityName));
      AddMessage(LiveVideoTags.ProvinceName, new StringElement(ProvinceName));
      AddMessage(LiveVideoTags.TerminalIsOnline, new BoolElement(TerminalIsOnline));
    }

    /// <summary>
    /// Public like the value constructor, so it can be called without Convert's tag check. It reads
    /// each tag with the element type the value constructor wrote.
    /// </summary>
    public FindTerminalDetailResult(Message message) : base(message)
    {
      TerminalName = GetElement<StringElement>(LiveVideoTags.TerminalName).Value;
      TerminalModel = GetElement<StringElement>(LiveVideoTags.TerminalModel).Value;
      TerminalDescription = GetElement<StringElement>(LiveVideoTags.TerminalDescription).Value;
      OrganizationDescription = GetElement<StringElement>(LiveVideoTags.OrganizationDescription).Value;
      CityName = GetElement<StringElement>(LiveVideoTags.CityName).Value;
      ProvinceName = GetElement<StringElement>(LiveVideoTags.ProvinceName).Value;
      TerminalIsOnline = GetElement<BoolElement>(LiveVideoTags.TerminalIsOnline).Value;
    }

    public static FindTerminalDetailResult Convert(Message message)
    {
      return message.Tag != LiveVideoTags.FindTerminalDetailResult ? null : new FindTerminalDetailResult(message);
    }
  }
}
