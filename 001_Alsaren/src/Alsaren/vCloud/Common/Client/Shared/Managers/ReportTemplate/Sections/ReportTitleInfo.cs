/*
 * One title entry in a report title section: its index, title type, display type, value and a list
 * of style items that starts empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
	[DataContract]
	public class ReportTitleInfo
	{
		public ReportTitleInfo()
		{
			Styles = new List<StyleItem>();
		}

		[DataMember]
		public int Index { get; set; }

		[DataMember]
		public ReportTitleType ReportTitleType { get; set; }

		[DataMember]
		public List<StyleItem> Styles { get; set; }

		[DataMember]
		public DisplayType DisplayType { get; set; }

		[DataMember]
		public string Value { get; set; }

		/// <summary>
		/// Styles are cloned item by item, so the copy can be restyled on its own. A null Styles
		/// list throws here.
		/// </summary>
		public ReportTitleInfo Clone()
		{
			return new ReportTitleInfo()
			{
				DisplayType = DisplayType,

				Index = Index,

				ReportTitleType = ReportTitleType,

				Styles = Styles.Select(s => s.Clone()).ToList(),

				Value = Value,
			};
		}
	}
}
