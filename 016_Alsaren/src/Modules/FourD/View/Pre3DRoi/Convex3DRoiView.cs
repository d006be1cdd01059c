/*
 * Draws a sector-shaped ROI with a render-volume outline, a dashed render curve and a cross-shaped
 * control-point marker, all fed by dependency properties bound from Convex3DRoiViewModel. OnUpdate
 * checks that the sector is not collapsed, then rebuilds the outline in UpdateRenderRoiBounds and
 * the curve in UpdateCurveRoi, and invalidates the visual. OnRender picks each geometry's pen from
 * EditIndicator, so the part being edited stands out. The outline and direction line share one
 * rotation about the bounds' centre, while the curve rotates on its own about its first point.
 */
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.SpecificImpl.FourDMode;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using Alsaren.Modules.RenderModule.View.Adorners.Rois;
using PointCollection = Alsaren.Modules.RenderModule.View.Adorners.Geometries.PointCollection;

namespace Alsaren.Modules.FourD.View.Pre3DRoi
{
	public class Convex3DRoiView : ConvexRoiView
	{
		private static Convex3DRoiView _instance;
		/// <summary>
		/// Side marking the render direction, inset 15 units at each end; turned with the outline
		/// by _rotate.
		/// </summary>
		protected readonly LineGeometry DirectionIndicatorLine;
		/// <summary>
		/// Ticks and full edges of RenderRoiBounds, rebuilt on every update; which sides are drawn
		/// depends on RenderDirection.
		/// </summary>
		protected readonly PathGeometry RenderRoiBoudner;

		/// <summary>
		/// Shared so the outline and direction line turn together; UpdateRenderRoiBounds resets it
		/// each time.
		/// </summary>
		private readonly RotateTransform _rotate;

		private readonly PathGeometry _curvedRoi;
		private readonly PathGeometry _controlPointIcon;
		private readonly Pen _curvePen;

		#region Dependency Properties
		/// <summary>
		/// AffectsRender makes a change re-run OnRender, which is how the edited part switches
		/// pens; MovePen and ResizePen lack this flag.
		/// </summary>
		public static readonly DependencyProperty EditIndicatorProperty =
			DependencyProperty.Register("EditIndicator", typeof(EditingIndicator), typeof(Convex3DRoiView),
			new FrameworkPropertyMetadata(EditingIndicator.None, FrameworkPropertyMetadataOptions.AffectsRender));

		public EditingIndicator EditIndicator
		{
			get { return (EditingIndicator)GetValue(EditIndicatorProperty); }
			set { SetValue(EditIndicatorProperty, value); }
		}

		public static readonly DependencyProperty MovePenProperty =
			DependencyProperty.Register("MovePen", typeof(Pen), typeof(Convex3DRoiView), new UIPropertyMetadata(DefaultValues.DefaultPen));

		public Pen MovePen
		{
			get { return (Pen)GetValue(MovePenProperty); }
			set { SetValue(MovePenProperty, value); }
		}

		public static readonly DependencyProperty ResizePenProperty =
			DependencyProperty.Register("ResizePen", typeof(Pen), typeof(Convex3DRoiView), new UIPropertyMetadata(DefaultValues.DefaultPen));

		public Pen ResizePen
		{
			get { return (Pen)GetValue(ResizePenProperty); }
			set { SetValue(ResizePenProperty, value); }
		}

		public static readonly DependencyProperty RenderDirectionProperty =
			DependencyProperty.Register("RenderDirection", typeof(RenderViewDirection), typeof(Convex3DRoiView),
			new FrameworkPropertyMetadata(OnProperyChaned));

		public RenderViewDirection RenderDirection
		{
			get { return (RenderViewDirection)GetValue(RenderDirectionProperty); }
			set { SetValue(RenderDirectionProperty, value); }
		}

		public static readonly DependencyProperty RenderRoiPenProperty =
			DependencyProperty.Register("RenderRoiPen", typeof(Pen), typeof(Convex3DRoiView), new FrameworkPropertyMetadata(DefaultValues.DefaultPen,
				FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty RenderRoiCurveProperty =
			DependencyProperty.Register("RenderRoiCurve", typeof(PointCollection), typeof(Convex3DRoiView),
			new FrameworkPropertyMetadata(OnProperyChaned));

		public PointCollection RenderRoiCurve
		{
			get { return (PointCollection)GetValue(RenderRoiCurveProperty); }
			set { SetValue(RenderRoiCurveProperty, value); }
		}

		public static readonly DependencyProperty RenderRoiBoundsProperty =
			DependencyProperty.Register("RenderRoiBounds", typeof(Rectangle), typeof(Convex3DRoiView),
			new FrameworkPropertyMetadata(OnProperyChaned));

		public Rectangle RenderRoiBounds
		{
			get { return (Rectangle)GetValue(RenderRoiBoundsProperty); }
			set { SetValue(RenderRoiBoundsProperty, value); }
		}

		public Pen RenderRoiPen
		{
			get { return (Pen)GetValue(RenderRoiPenProperty); }
			set { SetValue(RenderRoiPenProperty, value); }
		}
		#endregion

		/// <summary>
		/// _curvedRoi needs its own RotateTransform because its angle comes from the beam position
		/// and its centre from curve point 0. The dashed pen's brush is reassigned on every render.
		/// </summary>
		public Convex3DRoiView()
		{
			_rotate = new RotateTransform();
			DirectionIndicatorLine = new LineGeometry { Transform = _rotate };
			RenderRoiBoudner = new PathGeometry { Transform = _rotate };

			_curvedRoi = new PathGeometry { Transform = new RotateTransform() };
			_controlPointIcon = new PathGeometry();
			_curvePen = new Pen(Brushes.SkyBlue, 2)
			{
				DashCap = PenLineCap.Square,
				DashStyle = new DashStyle { Dashes = new DoubleCollection { 2, 2 } }
			};
		}

		protected override void OnUpdate()
		{
			// Without a Convex3DRoiViewModel data context or a geometry, nothing is rebuilt and
			// the base update is skipped too.
			if (DataContext is not Convex3DRoiViewModel || Geometry == null)
			{
				return;
			}

			base.OnUpdate();

			var sector = (Sector)Geometry;

			// A NaN corner, or a top-left corner equal to the top-right or bottom-left one, marks
			// a collapsed sector; outline and curve then keep their old shape.
			if (!double.IsNaN(sector.TopLeft.X) && sector.TopLeft != sector.TopRight && sector.TopLeft != sector.BottomLeft)
			{
				UpdateRenderRoiBounds();
				UpdateCurveRoi();
			}

			InvalidateVisual();
		}

		/// <summary>
		/// Reads the layout built by the view model: index 0 is the rotation centre, index 1 the
		/// control point, indices 2 onward the curve.
		/// </summary>
		protected void UpdateCurveRoi()
		{
			if (DataContext is not Convex3DRoiViewModel viewModel)
			{
				return;
			}

			// A centre, a control point and at least one curve point are needed; otherwise both
			// geometries are cleared.
			if (RenderRoiCurve.Points is {Length: > 2})
			{
				// Point is a value type, so each copy is offset on its own; control point (50,50)
				// gives the cross lines (46,46)-(54,54) and (54,46)-(46,54).
				var havedRoi = RenderRoiCurve[1];
				var start = havedRoi;
				start.Offset(-4, -4);
				var end = havedRoi;
				end.Offset(4, 4);
				var start1 = havedRoi;
				start1.Offset(4, -4);
				var end1 = havedRoi;
				end1.Offset(-4, 4);

				_curvedRoi.Clear();
				_controlPointIcon.Clear();
				var angle = viewModel.Pre3DRoiBeamPosition;

				var rotateTransform = (RotateTransform)_curvedRoi.Transform;
				// The beam angle is negated when the view is flipped on both axes or neither, and
				// kept when flipped on exactly one; the cross itself is not rotated.
				rotateTransform.Angle = angle * (viewModel.ViewPort.IsFlipHorizontal == viewModel.ViewPort.IsFlipVertical ? -1 : 1);
				rotateTransform.CenterX = RenderRoiCurve[0].X;
				rotateTransform.CenterY = RenderRoiCurve[0].Y;

				_controlPointIcon.AddGeometry(new LineGeometry(start, end));
				_controlPointIcon.AddGeometry(new LineGeometry(start1, end1));

				var roiCurve = new PathGeometry();
				// The figure is open, so the curve is stroked from point 2 to the last point
				// without closing.
				var path = new PathFigure { StartPoint = RenderRoiCurve.Points[2] };
				var line = new PolyLineSegment();
				for (var i = 2; i < RenderRoiCurve.Points.Length; ++i)
				{
					line.Points.Add(RenderRoiCurve.Points[i]);
				}
				path.Segments.Add(line);
				roiCurve.Figures.Add(path);
				_curvedRoi.AddGeometry(roiCurve);
			}
			else
			{
				_curvedRoi.Clear();
				_controlPointIcon.Clear();
			}
		}

		protected void UpdateRenderRoiBounds()
		{
			RenderRoiBoudner.Clear();
			// Resetting the angle stops an earlier 180-degree turn carrying over; the centre is
			// the midpoint of the TopLeft-BottomRight diagonal.
			_rotate.Angle = 0;
			_rotate.CenterX = (RenderRoiBounds.TopLeft.X + RenderRoiBounds.BottomRight.X) / 2;
			_rotate.CenterY = (RenderRoiBounds.TopLeft.Y + RenderRoiBounds.BottomRight.Y) / 2;

			if (RenderDirection == RenderViewDirection.RightLeft || RenderDirection == RenderViewDirection.LeftRight
				|| RenderDirection == RenderViewDirection.Down || RenderDirection == RenderViewDirection.Right)
			{
				// Dividing by the length makes each tick 15 units long whatever the edge size; a
				// left edge from (0,0) to (0,100) gives ticks (0,0)-(0,15) and (0,85)-(0,100).
				var v = RenderRoiBounds.BottomLeft - RenderRoiBounds.TopLeft;
				var vector = v * 15 / v.Length;
				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.TopLeft, RenderRoiBounds.TopLeft + vector));
				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.BottomLeft - vector, RenderRoiBounds.BottomLeft));

				v = RenderRoiBounds.BottomRight - RenderRoiBounds.TopRight;
				vector = v * 15 / v.Length;
				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.TopRight, RenderRoiBounds.TopRight + vector));
				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.BottomRight - vector, RenderRoiBounds.BottomRight));

				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.BottomLeft, RenderRoiBounds.BottomRight));

				// Horizontal sweeps close the top with a full edge; Down and Right put the
				// direction line there instead.
				if (RenderDirection == RenderViewDirection.RightLeft || RenderDirection == RenderViewDirection.LeftRight)
				{
					RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.TopLeft, RenderRoiBounds.TopRight));
				}
				else
				{
					v = RenderRoiBounds.TopRight - RenderRoiBounds.TopLeft;
					vector = v * 15 / v.Length;
					DirectionIndicatorLine.StartPoint = RenderRoiBounds.TopLeft + vector;
					DirectionIndicatorLine.EndPoint = RenderRoiBounds.TopRight - vector;

					if (RenderDirection == RenderViewDirection.Right)
					{
						// Turning 180 degrees about the centre moves the direction line and ticks
						// to the opposite side.
						_rotate.Angle = 180;
					}
				}
			}
			else
			{
				// All other directions, Up, Left and Beam among them, tick the top and bottom
				// edges, draw the full right edge and mark the left side; Left turns it to the
				// right.
				var vector = RenderRoiBounds.TopRight - RenderRoiBounds.TopLeft;
				var v = vector * 15 / vector.Length;
				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.TopLeft, RenderRoiBounds.TopLeft + v));
				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.TopRight - v, RenderRoiBounds.TopRight));

				vector = RenderRoiBounds.BottomRight - RenderRoiBounds.BottomLeft;
				v = vector * 15 / vector.Length;
				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.BottomLeft, RenderRoiBounds.BottomLeft + v));
				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.BottomRight - v, RenderRoiBounds.BottomRight));

				vector = RenderRoiBounds.BottomLeft - RenderRoiBounds.TopLeft;
				v = vector * 15 / vector.Length;
				DirectionIndicatorLine.StartPoint = RenderRoiBounds.TopLeft + v;
				DirectionIndicatorLine.EndPoint = RenderRoiBounds.BottomLeft - v;

				RenderRoiBoudner.AddGeometry(new LineGeometry(RenderRoiBounds.TopRight, RenderRoiBounds.BottomRight));

				if (RenderDirection == RenderViewDirection.Left)
				{
					_rotate.Angle = 180;
				}
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			// ResizePen while the render ROI is edited, MovePen while the whole ROI moves, else
			// the inherited Pen.
			drawingContext.DrawGeometry(Brushes.Transparent,
				EditIndicator == EditingIndicator.RenderRoi ? ResizePen : EditIndicator == EditingIndicator.Whole ? MovePen : Pen, RoiGeometry);

			// While the render volume itself is edited, outline, curve and marker are all left
			// out.
			if (EditIndicator != EditingIndicator.RenderVolume)
			{
				drawingContext.DrawGeometry(Brushes.Transparent, EditIndicator == EditingIndicator.VolumeBoundary ? ResizePen :
					EditIndicator == EditingIndicator.VolumeBoundaryEdge ? MovePen : RenderRoiPen, RenderRoiBoudner);

				if (RenderDirection != RenderViewDirection.RightLeft && RenderDirection != RenderViewDirection.LeftRight && RenderDirection != RenderViewDirection.Beam)
				{
					// Only the brush changes, so the dash style stays fixed while the colour
					// follows the edit state.
					_curvePen.Brush = EditIndicator == EditingIndicator.VolumeBoundaryEdge ||
						EditIndicator == EditingIndicator.VolumeBoundary || EditIndicator == EditingIndicator.RenderDirection ? MovePen.Brush : RenderRoiPen.Brush;
					drawingContext.DrawGeometry(Brushes.Transparent, _curvePen, _curvedRoi);

					if (EditIndicator == EditingIndicator.RenderDirection)
					{
						drawingContext.DrawGeometry(Brushes.Transparent, MovePen, _controlPointIcon);
					}
				}
			}
		}
	}
}
