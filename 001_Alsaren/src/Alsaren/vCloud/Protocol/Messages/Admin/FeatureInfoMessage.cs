/*
 * Builds and decodes a feature record: id, name, description, default flag and creation time.
 * Strings go into string elements, the flag into a BoolElement and the time into a
 * DateTimeElement, each under its own tag, with the description under ApplyDescription. The
 * message constructor is private, so decoding goes through Convert, which checks for the
 * FeatureInfo tag.
 */
using System;
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
	class FeatureInfoMessage : DictionaryMessage
	{
		public string Id { get; }
		public string Name { get; }
		public string Description { get; }
		public bool IsDefault { get; }
		public DateTime CreateTime { get; }

		public FeatureInfoMessage(string id, string name, string description, bool isDefault, DateTime createTime)
			: base(AdminTags.FeatureInfo)
		{
			Id = id;
			this.AddMessage(AdminTags.ID, new StringElement(id));
			Name = name;
			this.AddMessage(AdminTags.Name, new StringElement(name));
			Description = description;
			this.AddMessage(AdminTags.ApplyDescription, new StringElement(description));
			IsDefault = isDefault;
			this.AddMessage(AdminTags.IsDefault, new BoolElement(isDefault));
			CreateTime = createTime;
			this.AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));
		}

		/// <summary>
		/// Reads each element with the same element type it was written with.
		/// </summary>
		private FeatureInfoMessage(Message message) : base(message)
		{
			Id = GetElement<StringElement>(AdminTags.ID).Value;
			Name = GetElement<StringElement>(AdminTags.Name).Value;
			Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
			IsDefault = GetElement<BoolElement>(AdminTags.IsDefault).Value;
			CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
		}

		public static FeatureInfoMessage Convert(Message message)
		{
			if (message.Tag != AdminTags.FeatureInfo) return null;

			return new FeatureInfoMessage(message);
		}
	}
}
