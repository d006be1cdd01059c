/*
 * Settable logical coordinate description: image boundary, horizontal and vertical flips, a
 * rectangular region, and units for X and Y.
 */
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base.ViewPorts
{
	public interface ILogicalCoordinate
	{
		IImageBoundary ImageBoundary { get; set; }
		bool IsFlipHorizontal { get; set; }
		bool IsFlipVertical { get; set; }
		RectRegion Region { get; set; }
		Unit XUnit { get; set; }
		Unit YUnit { get; set; }
	}
}
