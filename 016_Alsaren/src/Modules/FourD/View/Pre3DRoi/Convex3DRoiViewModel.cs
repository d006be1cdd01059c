/*
 * Turns a Convex3DRoi's sector and its RenderRoiData into screen values for Convex3DRoiView: a
 * rectangle for the render volume and a point list for the render curve. While active it listens
 * to RenderRoiData.Updated and the ROI's EditPartChanged. Each data or viewport update derives the
 * outer rectangle size from the sector's radii and opening angle, then UpdateRenderRoi walks the
 * sector's centre line with GetLinePoint and raises the bound properties.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.FourDMode;
using Alsaren.Models.SpecificImpl.FourDMode;
using Alsaren.Services.InputServices;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using Alsaren.Modules.RenderModule.View.Adorners.Rois;
using PointCollection = Alsaren.Modules.RenderModule.View.Adorners.Geometries.PointCollection;

namespace Alsaren.Modules.FourD.View.Pre3DRoi
{
	public class Convex3DRoiViewModel : ConvexRoiViewModel
	{
		protected readonly RenderRoiData RenderRoiData;

		public RenderViewDirection RenderDirection => RenderRoiData.RenderDirection;
		public Rectangle RenderRoiBounds { get; protected set; }
		public PointCollection RenderRoiCurve { get; private set; }

		private bool ShowRenderDirection => RenderDirection is RenderViewDirection.Up or RenderViewDirection.Left
			or RenderViewDirection.Right or RenderViewDirection.Down;

		public EditingIndicator EditPart { get; private set; }

		internal double Pre3DRoiBeamPosition => Adorner.ConvexData.BeamPosition;

		private readonly ICursorService _cursorService;
		protected double OuterRectWidth;
		protected double OuterRectHeight;

		public Convex3DRoiViewModel(Convex3DRoi roi, IViewPort viewPort)
			: base(roi, viewPort)
		{
			RenderRoiData = roi.RenderRoiData;
			_cursorService = ServiceManager.Instance.GetService<ICursorService>();
		}

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			var roi = (Convex3DRoi)Adorner;

			if (IsActive)
			{
				RenderRoiData.Updated += OnRenderRoiDataUpdated;
				roi.EditPartChanged += RoiOnEditPartChanged;
				// Calling the handler with nulls copies the current EditPart at once.
				RoiOnEditPartChanged(null, null);
			}
			else
			{
				RenderRoiData.Updated -= OnRenderRoiDataUpdated;
				roi.EditPartChanged -= RoiOnEditPartChanged;
			}
		}

		private void RoiOnEditPartChanged(object sender, EventArgs eventArgs)
		{
			var roi = (Convex3DRoi)Adorner;
			EditPart = roi.EditPart;
			RaisePropertyChanged(() => EditPart);
		}

		/// <summary>
		/// Returns the point on y = kx + kc at distance length from point, which lies on that line.
		/// Slopes above 1e7 or below 1e-7 count as vertical or horizontal, covering the infinite
		/// and zero slopes from a vertical centre line or from -1/k.
		/// </summary>
		private static Point GetLinePoint(double k, double kc, double length, Point point, double factor, bool checkGradient)
		{
			//y = kx + kc
			if (Math.Abs(k) > 1e7)
			{
				//x = 0
				return new Point(point.X, point.Y + factor * length);
			}
			if (Math.Abs(k) < 1e-7)
			{
				//y=0
				return new Point(point.X + factor * length, point.Y);
			}
			// With checkGradient, factor +1 then picks the root with the larger Y; without it, the
			// larger X.
			if (k < 0 & checkGradient)
			{
				factor *= -1;
			}
			//(length)^2 = x^2 + (y - kc)^2
			//(length)^2 = x^2 + (k^2 * x^2 + 2*k*kc*x + kc^2)
			var a = Math.Pow(k, 2) + 1;
			var b = 2 * k * (kc - point.Y) - 2 * point.X;
			var c = Math.Pow(kc - point.Y, 2) + Math.Pow(point.X, 2) - Math.Pow(length, 2);
			var delta = Math.Sqrt(Math.Pow(b, 2) - 4 * a * c);
			var x = (-b + factor * delta) / 2 / a;
			var y = k * x + kc;
			return new Point(x, y);
		}

		protected virtual void OnRenderRoiDataUpdated(object sender, EventArgs e)
		{
			if (Data == null)
			{
				return;
			}


			var sector = (Sector)Data;

			if (!double.IsNaN(sector.TopLeft.X) && sector.TopLeft != sector.TopRight && sector.TopLeft != sector.BottomLeft)
			{
				// d is half the angle between the straight edges; edges 60 degrees apart with
				// bottom radius 100 give OuterRectWidth 100 and bottomLength 100 * (1 - cos 30°) ≈
				// 13.4, the arc's bulge past its chord.
				var d = Vector.AngleBetween(sector.BottomRight - sector.TopRight, sector.BottomLeft - sector.TopLeft);
				d = NumericTools.ToRadians(Math.Abs(d)) / 2;
				OuterRectWidth = sector.BottomRadius * Math.Sin(d) * 2;
				var heightRadius = sector.TopRadius * Math.Cos(d);
				var proportion = heightRadius * Math.Cos(NumericTools.ToRadians(RenderRoiData.VolumeSweepAngle) / 2);
				OuterRectHeight = sector.BottomRadius - proportion;
				var topLength = heightRadius - proportion;
				var bottomLength = sector.BottomRadius * (1 - Math.Cos(d));
				UpdateRenderRoi(sector.TopLeft, sector.TopRight,
					sector.BottomLeft, sector.BottomRight, topLength, bottomLength);
			}
		}

		protected void UpdateRenderRoi(Point roiTopLeft, Point roiTopRight, Point roiBottomLeft, Point roiBottomRight,
			double topLength, double bottomLength)
		{
			// ascend flips when the top edge lies below the bottom edge on screen, ascend2 when
			// the sector is mirrored left-right, so the factors keep pointing the intended way.
			int ascend = 1;
			if (roiTopLeft.Y > roiBottomLeft.Y)
			{
				ascend = -1;
			}
			int ascend2 = 1;
			if (roiTopLeft.X > roiTopRight.X)
			{
				ascend2 = -1;
			}
			var arcCenter1 = new Point((roiTopLeft.X + roiTopRight.X) / 2, (roiTopLeft.Y + roiTopRight.Y) / 2);
			var arcCenter2 = new Point((roiBottomLeft.X + roiBottomRight.X) / 2, (roiBottomLeft.Y + roiBottomRight.Y) / 2);
			// y = k*x + kc
			var k = (arcCenter2.Y - arcCenter1.Y) / (arcCenter2.X - arcCenter1.X);
			var kc = arcCenter1.Y - k * arcCenter1.X;

			// Chord midpoints move onto the arcs: the bottom one away from the top by
			// bottomLength, the top one outward by topLength.
			var length = bottomLength;
			arcCenter2 = GetLinePoint(k, kc, length, arcCenter2, ascend, true);

			length = topLength;
			arcCenter1 = GetLinePoint(k, kc, length, arcCenter1, ascend * -1, true);

			// backCenter2 is the rectangle's centre, shifted in screen axes by CenterX and CenterY
			// as fractions of the outer width and height.
			var backCenter1 = new Point(arcCenter1.X / 2 + arcCenter2.X / 2, arcCenter1.Y / 2 + arcCenter2.Y / 2);
			var backCenter2 = backCenter1;
			backCenter2.Offset(RenderRoiData.CenterX * OuterRectWidth, RenderRoiData.CenterY * OuterRectHeight);
			var sweepAngle = RenderRoiData.Height;
			// Height and Width act as fractions; the points half the scaled height either side
			// along the centre line become the two short sides.
			length = OuterRectHeight / 2 * sweepAngle;

			arcCenter1 = GetLinePoint(k, kc, length, backCenter2, ascend * -1, true);
			arcCenter2 = GetLinePoint(k, kc, length, backCenter2, ascend, true);

			sweepAngle = RenderRoiData.Width;
			length = OuterRectWidth / 2 * sweepAngle;
			// The perpendicular slope spreads each end by half the scaled width on both sides.
			k = -1 / k;
			kc = arcCenter1.Y - k * arcCenter1.X;
			var start1 = GetLinePoint(k, kc, length, arcCenter1, -1 * ascend2, false);
			var end1 = GetLinePoint(k, kc, length, arcCenter1, ascend2, false);

			kc = arcCenter2.Y - k * arcCenter2.X;
			var start = GetLinePoint(k, kc, length, arcCenter2, -1 * ascend2, false);
			var end = GetLinePoint(k, kc, length, arcCenter2, ascend2, false);

			RaisePropertyChanged(() => RenderDirection);

			if (ShowRenderDirection && RenderRoiData.ShowCurve)
			{
				// The buffer holds backCenter1, the control point and 64 slots for CurvePoints,
				// each scaled by the outer size and offset from backCenter1.
				var valve = RenderRoiData.CurveControlPoint.X * OuterRectWidth;
				var delta = RenderRoiData.CurveControlPoint.Y * OuterRectHeight;

				var dif = backCenter1;
				dif.Offset(valve, delta);
				var length1 = 2;
				if (RenderRoiData.ShowCurve)
				{
					length1 += 64;
				}

				RenderRoiCurve = new PointCollection(new Point[length1]);
				var index = 0;
				var points = RenderRoiCurve;
				points.Points[index++] = backCenter1;
				points = RenderRoiCurve;
				points.Points[index++] = dif;

				if (RenderRoiData.ShowCurve)
				{
					foreach (var pt in RenderRoiData.CurvePoints)
					{
						valve = pt.X * OuterRectWidth;
						delta = pt.Y * OuterRectHeight;
						dif = backCenter1;
						dif.Offset(valve, delta);
						points = RenderRoiCurve;
						points.Points[index++] = dif;
					}
				}
			}
			else
			{
				RenderRoiCurve = default;
			}
			RaisePropertyChanged(() => RenderRoiCurve);

			RenderRoiBounds = new Rectangle(start, end, start1, end1);
			RaisePropertyChanged(() => RenderRoiBounds);
		}

		protected override void OnUpdate(bool viewPortChanged)
		{
			base.OnUpdate(viewPortChanged);
			// Recomputing after the base update keeps the render rectangle on the sector after
			// viewport changes.
			OnRenderRoiDataUpdated(null, null);
		}
	}
}
