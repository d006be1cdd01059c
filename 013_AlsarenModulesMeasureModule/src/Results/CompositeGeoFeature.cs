/*
 * A geometry feature built from a reference measure item and x and y units, all passed to the
 * base, that exposes a list of geometries.
 */
namespace Alsaren.Modules.MeasureModule.Results
{
    using System.Collections.Generic;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Modules.MeasureModule.Items;

    public class CompositeGeoFeature : GeometryFeature
    {
        public CompositeGeoFeature(IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
        }

        public IList<IGeometry> Geometry { get; private set; }
    }
}
