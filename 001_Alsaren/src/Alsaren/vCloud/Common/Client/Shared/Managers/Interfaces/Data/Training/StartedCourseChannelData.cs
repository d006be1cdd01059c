/*
 * Read-only pair of a conversation id and the main channel of a started course, both set once in
 * the constructor.
 */
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    public class StartedCourseChannelData
    {
        public string ConversationId { get; }

        public ChannelData MainChannel { get; }

        public StartedCourseChannelData(string conversationId, ChannelData mainChannel)
        {
            ConversationId = conversationId;
            MainChannel = mainChannel;
        }
    }
}
