/*
 * A style key and its string value. Clone returns a new item with the same two values.
 */
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
	[DataContract]
	public class StyleItem
	{
		[DataMember]
		public StyleTyle Key { get; set; }

		[DataMember]
		public string Value { get; set; }

		public StyleItem Clone()
		{
			return new StyleItem()
			{
				Key = Key,

				Value = Value,
			};
		}
	}
}
