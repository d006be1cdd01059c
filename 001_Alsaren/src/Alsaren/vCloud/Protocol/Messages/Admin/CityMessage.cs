/*
 * Builds and decodes a city record of id, description and name as three string elements, with the
 * description under the ApplyDescription tag. Decoding happens only through Convert, which checks
 * for the CityMessage tag.
 */
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class CityMessage : DictionaryMessage
	{
		/// <summary>
		/// Id alone is settable, but setting it does not touch the ID element added by the
		/// constructor.
		/// </summary>
		public string Id { get; set; }
		public string Description { get; }
		public string Name { get; }

		public CityMessage(string id, string description, string name) : base(AdminTags.CityMessage)
		{
			Id = id;
			Description = description;
			Name = name;
			this.AddMessage(AdminTags.ID, new StringElement(Id));
			this.AddMessage(AdminTags.ApplyDescription, new StringElement(Description));
			this.AddMessage(AdminTags.Name, new StringElement(name));
		}

		private CityMessage(Message message) : base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
			Name = GetElement<StringElement>(AdminTags.Name).Value;
		}

		public static CityMessage Convert(Message message)
		{
			if (message.Tag != AdminTags.CityMessage) return null;

			return new CityMessage(message);
		}
	}
}
