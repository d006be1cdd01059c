/*
 * A serializable pair of a patient info type and its display name; Clone gives a separate copy of
 * both.
 */
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
	[DataContract]
	public class PatientInfo
	{
		[DataMember]
		public PatientInfoType PatientInfoType { get; set; }

		[DataMember]
		public string Name { get; set; }

		public PatientInfo Clone()
		{
			return new PatientInfo()
			{
				PatientInfoType = PatientInfoType,

				Name = Name,
			};
		}
	}
}
