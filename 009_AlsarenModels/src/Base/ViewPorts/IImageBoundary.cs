/*
 * Gives the corner points, size and WPF Geometry of an image boundary, as the boundary classes in
 * ImageBoundaries implement them.
 */
using System.Windows.Media;
using Alsaren.DataTypes;

namespace Alsaren.Models.Base.ViewPorts
{
	public interface IImageBoundary
	{
		DPoint[] Points { get; }
		DPoint TopLeft { get; }
		DPoint BottomLeft { get; }
		DPoint BottomRight { get; }
		DPoint TopRight { get; }

		double Width { get; }
		double Height { get; }
		Geometry ToGeometry();
	}
}
