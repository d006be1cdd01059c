using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using vCloud.Windows.Displayers.CarotidDisplayer.MathTools;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities;
using Xunit;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// The carotid display cuts its 3D model with the plane through three points the viewer hands in
    /// (SliceHelper: slice type, then the plane's meeting points with the model's box, repeats dropped).
    /// </summary>
    public class CarotidCutShapeTests
    {
        [Fact]
        public void AnObliqueCutMeetsTheModelBoxInItsFourCorners()
        {
            var model = new ModelSize { ModelLengthX = 11, ModelLengthY = 11, ModelLengthZ = 11 };
            var plane = new One3DPlaneThreeBasicPoints
            {
                PointA = new Vector3D(10, 0, 0),
                PointB = new Vector3D(0, 0, 10),
                PointC = new Vector3D(10, 10, 0)
            };

            var type = MathTools3D.GetModelSliceType(plane);
            var corners = MathTools3D.RemoveRepeatingPoint(MathTools3D.GetIntersectionOfPlaneAndModel(plane, model, type));

            Assert.Equal(ModelSliceType.Normal, type);
            var expected = new List<(double, double, double)> { (0, 0, 10), (0, 10, 10), (10, 0, 0), (10, 10, 0) };
            Assert.Equal(expected, corners.Select(p => (p.X, p.Y, p.Z)).OrderBy(p => p).ToList());
        }
    }
}
