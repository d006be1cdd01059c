/*
 * A report section that holds a digital signature string and is shown as an image.
 */
using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
	[DataContract]
	public class DigitalSignatureSection : ReportSection
	{
		[DataMember]
		public string DigitalSignatue { get; set; }

		public DigitalSignatureSection()
		{
			DisplayType = DisplayType.Image;

			SectionType = ReportSectionType.DigitalSignature;
		}

		/// <summary>
		/// Copies the signature, Index and Name; DisplayType and SectionType come from the
		/// constructor.
		/// </summary>
		public override ReportSection Clone()
		{
			return new DigitalSignatureSection()
			{
				DigitalSignatue = DigitalSignatue,

				Index = Index,

				Name = Name,
			};
		}
	}
}
