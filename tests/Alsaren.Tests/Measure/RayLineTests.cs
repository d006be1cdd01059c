using System;
using System.Windows;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using Xunit;

namespace Alsaren.Tests.Measure
{
    // The line the ray measurement's view (015 RayView) draws: through its point at its angle, edge to edge of a
    // 100 x 80 area (y down, angles turn as a WPF rotation does).
    public class RayLineTests
    {
        [Theory]
        [InlineData(30, 40, 0, 0, 40, 100, 40)]
        [InlineData(50, 40, 45, 10, 0, 90, 80)]
        [InlineData(50, 40, -45, 10, 80, 90, 0)]
        [InlineData(20, 10, 90, 20, 0, 20, 80)]
        [InlineData(150, 40, 90, 150, 40, 150, 40)]
        public void TheRayRunsThroughItsPointAcrossTheArea(double x, double y, int angle,
            double startX, double startY, double endX, double endY)
        {
            Line line;
            SpatialRelations.GetInterSectionLine(new Point(x, y), angle, 100, 80, out line);

            Assert.True(Math.Abs(line.StartPoint.X - startX) < 1e-6 && Math.Abs(line.StartPoint.Y - startY) < 1e-6
                        && Math.Abs(line.EndPoint.X - endX) < 1e-6 && Math.Abs(line.EndPoint.Y - endY) < 1e-6,
                $"got {line.StartPoint} - {line.EndPoint}");
        }
    }
}
