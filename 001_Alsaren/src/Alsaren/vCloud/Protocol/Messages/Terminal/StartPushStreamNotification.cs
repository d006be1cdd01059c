/*
 * Start-streaming notification naming the terminal, the user and that user's login source, with
 * two channel descriptions listed under the Channels tag. On encoding the main channel is placed
 * first and the deputy second. On decoding, list position is ignored and each channel is assigned
 * by its ChannelDescription instead.
 */
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Terminal
{
    public class StartPushStreamNotification : DictionaryMessage
    {
        public string TerminalId { get; }

        public string UserId { get; }

        public LoginSource UserSource { get; }

        public ChannelInformationMessage MainChannelMessage { get; }

        public ChannelInformationMessage DeputyChannelMessage { get; }

        public StartPushStreamNotification(string terminalId, string userId, LoginSource userSource,
            ChannelInformationMessage mainChannelMessage, ChannelInformationMessage deputyChannelMessage) :
            base(TerminalVideoTags.StartPushStreamNotification)
        {
            TerminalId = terminalId;
            UserId = userId;
            UserSource = userSource;
            MainChannelMessage = mainChannelMessage;
            DeputyChannelMessage = deputyChannelMessage;
            AddMessage(TerminalVideoTags.TerminalId, new StringElement(TerminalId));
            AddMessage(TerminalVideoTags.UserId, new StringElement(UserId));
            AddMessage(TerminalVideoTags.UserSource, new IntegerElement((int)UserSource));
            // The channels are stored as a list under a single tag, so the receiving side sees
            // them as a sequence rather than as named fields.
            var channelsMessage = new ListElement();
            channelsMessage.AddMessage(MainChannelMessage);
            channelsMessage.AddMessage(DeputyChannelMessage);
            AddMessage(TerminalVideoTags.Channels, channelsMessage);
        }

        private StartPushStreamNotification(Message message) : base(message)
        {
            TerminalId = GetElement<StringElement>(TerminalVideoTags.TerminalId).Value;
            UserId = GetElement<StringElement>(TerminalVideoTags.UserId).Value;
            UserSource = (LoginSource)GetElement<IntegerElement>(TerminalVideoTags.UserSource).Value;
            // Each list entry is converted with ChannelInformationMessage.Convert, and the result
            // is materialised once before the loop.
            var channels = GetElement<ListElement>(TerminalVideoTags.Channels).Value.Select(ChannelInformationMessage.Convert).ToList();
            foreach (var channel in channels)
            {
                // TerminalChannel fills MainChannelMessage and CameraChannel fills
                // DeputyChannelMessage. A later entry with the same description overwrites an
                // earlier one, and a missing kind leaves its property null. Example: a list of
                // [Camera, Terminal] still yields main = the Terminal entry and deputy = the
                // Camera entry.
                if (channel.ChannelDescription == ChannelDescription.TerminalChannel)
                {
                    MainChannelMessage = channel;
                }

                if (channel.ChannelDescription == ChannelDescription.CameraChannel)
                {
                    DeputyChannelMessage = channel;
                }
            }
        }

        public static StartPushStreamNotification Convert(Message message)
        {
            if (message.Tag != TerminalVideoTags.StartPushStreamNotification)
            {
                return null;
            }

            return new StartPushStreamNotification(message);
        }
    }
}
