/*
 * Base data contract for report template sections: name, position, display type and section type.
 * Subclasses override Clone to return their own type with their extra data.
 */
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
	[DataContract]
	public class ReportSection
	{
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public int Index { get; set; }

		[DataMember]
		public DisplayType DisplayType { get; set; }

		[DataMember]
		public ReportSectionType SectionType { get; set; }

		public virtual ReportSection Clone()
		{
			return new ReportSection()
			{
				DisplayType = DisplayType,

				Index = Index,

				Name = Name,

				SectionType = SectionType,
			};
		}
	}
}
