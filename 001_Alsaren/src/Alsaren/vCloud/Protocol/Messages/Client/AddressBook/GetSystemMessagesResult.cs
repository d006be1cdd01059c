/*
 * Collects system messages for a GetSystemMessagesResult message. The parameterless constructor
 * registers an empty SystemMessages list that Add appends to. The message constructor, called by
 * Convert after a tag check, binds the received list instead. SystemMessages decodes that list on
 * each read.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetSystemMessagesResult : DictionaryMessage
	{
		#region Public Properties

		/// <summary>
		/// Returns one SystemMessage.Convert result per stored entry, in list order, in a new list
		/// each time.
		/// </summary>
		public IReadOnlyList<SystemMessage> SystemMessages
			=> new List<SystemMessage>(_systemMessages.Value.Select(SystemMessage.Convert).ToList());

		#endregion

		#region Private Fields

		private readonly ListElement _systemMessages;

		#endregion

		#region Public Constructors

		public GetSystemMessagesResult()
			: base(AddressBookTags.GetSystemMessagesResult)
		{
			_systemMessages = new ListElement();
			AddMessage(AddressBookTags.SystemMessages, _systemMessages);
		}

		#endregion

		#region Private Constructers

		private GetSystemMessagesResult(Message message)
			: base(message)
		{
			_systemMessages = GetElement<ListElement>(AddressBookTags.SystemMessages);
		}

		#endregion

		#region Public Methods

		public void Add(SystemMessage entityMessage)
		{
			_systemMessages.AddMessage(entityMessage);
		}

		#endregion

		#region Public Static Methods

		public static GetSystemMessagesResult Convert(Message message)
		{
			if (message.Tag != AddressBookTags.GetSystemMessagesResult)
			{
				return null;
			}

			return new GetSystemMessagesResult(message);
		}

		#endregion
	}
}
