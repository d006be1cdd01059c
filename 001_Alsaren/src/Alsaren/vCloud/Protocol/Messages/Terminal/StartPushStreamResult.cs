/*
 * Collects per-channel push outcomes for one start request, along with the terminal, the user and
 * both login sources. The list element is created up front and registered in the message by the
 * constructor, and AddStatus appends to that same object afterwards, so statuses can be added
 * after construction. When decoding, the list is taken from the message, and Statuses rebuilds
 * typed objects from it on each read.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Terminal
{
    public class StartPushStreamResult : DictionaryMessage
    {
        private readonly ListElement _statuses = new ListElement();

        /// <summary>
        /// Each access converts every entry again, drops entries that are not PushStreamStatus
        /// messages and returns a new list.
        /// </summary>
        public IEnumerable<PushStreamStatus> Statuses => _statuses.Value.Select(PushStreamStatus.Convert)
            .Where(c => c != null).ToList();

        public string TerminalId { get; }

        public string UserId { get; }

        public LoginSource UserSource { get; }

        public LoginSource TerminalSource { get; }

        public StartPushStreamResult(string terminalId, string userId, LoginSource userSource,
            LoginSource terminalSource) : base(TerminalVideoTags.StartPushStreamResult)
        {
            TerminalId = terminalId;
            UserId = userId;
            UserSource = userSource;
            TerminalSource = terminalSource;
            // The list is registered before any status exists; later AddStatus calls append to
            // this same instance.
            AddMessage(TerminalVideoTags.StartPushStreamStatusList, _statuses);
            AddMessage(TerminalVideoTags.TerminalId, new StringElement(TerminalId));
            AddMessage(TerminalVideoTags.UserId, new StringElement(UserId));
            AddMessage(TerminalVideoTags.UserSource, new IntegerElement((int)UserSource));
            AddMessage(TerminalVideoTags.TerminalSource, new IntegerElement((int)TerminalSource));
        }

        private StartPushStreamResult(Message message) : base(message)
        {
            // The field initializer's empty list is replaced by the list found in the message, so
            // AddStatus on a decoded result appends to that received list.
            _statuses = GetElement<ListElement>(TerminalVideoTags.StartPushStreamStatusList);
            TerminalId = GetElement<StringElement>(TerminalVideoTags.TerminalId).Value;
            UserId = GetElement<StringElement>(TerminalVideoTags.UserId).Value;
            UserSource = (LoginSource)GetElement<IntegerElement>(TerminalVideoTags.UserSource).Value;
            TerminalSource = (LoginSource)GetElement<IntegerElement>(TerminalVideoTags.TerminalSource).Value;
        }

        public void AddStatus(PushStreamStatus status)
        {
            _statuses.AddMessage(status);
        }

        public static StartPushStreamResult Convert(Message message)
        {
            if (message.Tag != TerminalVideoTags.StartPushStreamResult)
            {
                return null;
            }

            return new StartPushStreamResult(message);
        }
    }
}
