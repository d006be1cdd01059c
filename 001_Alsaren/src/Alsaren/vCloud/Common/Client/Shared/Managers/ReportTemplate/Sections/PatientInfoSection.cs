/*
 * A report section listing patient info items in a set number of columns. Its constructor sets
 * text display and starts with an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
	[DataContract]
	public class PatientInfoSection : ReportSection
	{
		[DataMember]
		public int DisplayColumns { get; set; }

		[DataMember]
		public List<PatientInfo> PatientInfos { get; set; }

		public PatientInfoSection()
		{
			DisplayType = DisplayType.Text;

			SectionType = ReportSectionType.PatientInfo;

			PatientInfos = new List<PatientInfo>();
		}

		/// <summary>
		/// Each item is cloned, so editing the copy's list leaves the original alone. It throws if
		/// PatientInfos is null.
		/// </summary>
		public override ReportSection Clone()
		{
			return new PatientInfoSection()
			{
				DisplayColumns = DisplayColumns,

				Index = Index,

				Name = Name,

				PatientInfos = PatientInfos.Select(i => i.Clone()).ToList(),
			};
		}
	}
}
