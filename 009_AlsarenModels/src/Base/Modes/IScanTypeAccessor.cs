using Alsaren.DataManager.Infrastructure;
using Alsaren.Enums;

namespace Alsaren.Models.Base.Modes
{
	/// <summary>
	/// Exposes the current scan type from Alsaren.Enums.
	/// </summary>
	public interface IScanTypeAccessor
	{
		ScanTypeEnum ScanType { get; }
	}
}
