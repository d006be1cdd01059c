/*
 * Serializable physical coordinate that is downloaded from an area and a logical coordinate. It
 * converts points both ways, checks a boundary and can be reset.
 */
using Alsaren.DataTypes;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.ViewPorts
{
	public interface IPhysicalCoordinate : ISerialization
	{
		bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate);
		DPoint Convert(DPoint point);
		DPoint ConvertBack(DPoint point);
		bool CheckBoundary(IImageBoundary boundary);
		void Reset();
	}
}
