/*
 * Builds and decodes a country record laid out like the city record, as ID, ApplyDescription and
 * Name string elements. The private message constructor reads them back, and Convert returns null
 * unless the tag is CountryMessage.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class CountryMessage : DictionaryMessage
	{
		/// <summary>
		/// Assigning Id after construction changes only the property. The serialized ID element
		/// keeps the constructor's value.
		/// </summary>
		public string Id { get; set; }
		public string Description { get; }
		public string Name { get; }

		public CountryMessage(string id, string description, string name) : base(AdminTags.CountryMessage)
		{
			Id = id;
			Description = description;
			Name = name;
			this.AddMessage(AdminTags.ID, new StringElement(Id));
			this.AddMessage(AdminTags.ApplyDescription, new StringElement(Description));
			this.AddMessage(AdminTags.Name, new StringElement(name));
		}

		private CountryMessage(Message message) : base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
			Name = GetElement<StringElement>(AdminTags.Name).Value;
		}

		public static CountryMessage Convert(Message message)
		{
			if (message.Tag != AdminTags.CountryMessage) return null;

			return new CountryMessage(message);
		}
	}
}
