/*
 * A serializable holder for a list of title style items; TitleStyles starts null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
	[DataContract]
	public class ReportTitleStyle
	{
		[DataMember]
		public List<StyleItem> TitleStyles { get; set; }
	}
}
