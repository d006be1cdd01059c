/*
 * Outlines a VirtualSector from its two point sequences, stores it in RoiGeometry, then refreshes
 * the inherited render outline and curve unless the sector is collapsed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.FourD.View.Pre3DRoi
{
	public class Convex3DTViewRoiView : Convex3DRoiView
	{
		/// <summary>
		/// Replaces the base update entirely; the view-model check and base update are not run.
		/// </summary>
		protected override void OnUpdate()
		{
			var geometry = new StreamGeometry();

			if (Geometry is VirtualSector sector)
			{
				using (var context = geometry.Open())
				{
					var topPoints = new List<Point>();
					var bottomPoints = new List<Point>();
					if (sector.TopLeftToTopRight != null)
					{
						topPoints.AddRange(sector.TopLeftToTopRight.ToList());
					}

					if (sector.BottomRightToBottomLeft != null)
					{
						bottomPoints.AddRange(sector.BottomRightToBottomLeft.ToList());
					}

					// Runs TopLeft, along the top points to BottomRight, back along the bottom
					// points to TopLeft; a null sequence drops its points.
					context.BeginFigure(sector.TopLeft, true, true);

					context.PolyLineTo(topPoints, true, false);

					context.LineTo(sector.BottomRight, true, true);

					context.PolyLineTo(bottomPoints, true, false);

					context.LineTo(sector.TopLeft, true, true);
				}

				// Without both boundaries the shape fills both slots; otherwise it is paired with
				// the image and viewport intersection.
				if (ImageBoundary == null || ViewPortBoundary == null)
				{
					RoiGeometry.Geometry1 = geometry;
					RoiGeometry.Geometry2 = geometry;
				}
				else
				{
					var rect = new CombinedGeometry
					{
						GeometryCombineMode = GeometryCombineMode.Intersect,
						Geometry1 = ImageBoundary,
						Geometry2 = ViewPortBoundary
					};
					RoiGeometry.Geometry1 = geometry;
					RoiGeometry.Geometry2 = rect;
				}

				if (!double.IsNaN(sector.TopLeft.X) && sector.TopLeft != sector.TopRight && sector.TopLeft != sector.BottomLeft)
				{
					UpdateRenderRoiBounds();
					UpdateCurveRoi();
				}
			}
		}
	}
}
