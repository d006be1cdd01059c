/*
 * A report section holding a list of title entries, shown as mixed content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
	[DataContract]
	public class ReportTitleSection : ReportSection
	{
		[DataMember]
		public List<ReportTitleInfo> ReportTitels { get; set; }

		public ReportTitleSection()
		{
			DisplayType = DisplayType.Mixed;

			SectionType = ReportSectionType.ReportTitle;

			ReportTitels = new List<ReportTitleInfo>();
		}

		/// <summary>
		/// Each title is cloned. DisplayType and SectionType come from the constructor, not from
		/// the source.
		/// </summary>
		public override ReportSection Clone()
		{
			return new ReportTitleSection()
			{
				Index = Index,
				
				Name = Name,

				ReportTitels = ReportTitels.Select(t => t.Clone()).ToList(),
			};
		}
	}
}
