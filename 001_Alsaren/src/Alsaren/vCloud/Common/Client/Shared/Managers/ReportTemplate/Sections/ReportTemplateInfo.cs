using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections
{
	/// <summary>
	/// Stored template. Id and IsCustom are not serialized, so they are lost after a data-contract
	/// round trip unless the storage layer sets them.
	/// </summary>
	[DataContract]
	public class ReportTemplateInfo : IFileStorage
	{
		public ReportTemplateInfo()
		{
			// Only Sections is set up here. MainBodyStyles stays null until it is assigned, and
			// Clone calls Select on it.
			Sections = new List<ReportSection>();
		}

		[DataMember]
		public List<ReportSection> Sections { get; set; }

		[DataMember]
		public List<StyleItem> MainBodyStyles { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public bool ShowSeparator { get; set; }

		[DataMember]
		public bool ShowSectionTitleBackground { get; set; }

		[IgnoreDataMember]
		public string Id { get; set; }

		[IgnoreDataMember]
		public bool IsCustom { get; set; }

		/// <summary>
		/// Deep copy: sections and styles are cloned item by item through the virtual Clone. It
		/// throws if Sections is null; a null MainBodyStyles stays null in the copy.
		/// </summary>
		public ReportTemplateInfo Clone()
		{
			return new ReportTemplateInfo()
			{
				Id = Id,

				IsCustom = IsCustom,

				MainBodyStyles = MainBodyStyles?.Select(s => s.Clone()).ToList(),

				Name = Name,

				Sections = Sections.Select(s => s.Clone()).ToList(),

				ShowSectionTitleBackground = ShowSectionTitleBackground,

				ShowSeparator = ShowSeparator,
			};
		}
	}
}
