// Written for the build: declared nowhere in the sources. The pre-3D box on a convex image: the sector the volume
// is taken from (a convex ROI), the render box inside it (RenderRoiData: its direction, size and centre as parts of
// the sector's outer box, the volume's sweep angle and the optional depth curve), which part of it is being edited.
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.Models.Adorners.Rois;
using Alsaren.Models.Base;

namespace Alsaren.Models.SpecificImpl.FourDMode
{
    /// <summary>
    /// The side the render looks at the volume from.
    /// </summary>
    public enum RenderViewDirection
    {
        Up,
        Down,
        Left,
        Right,
        LeftRight,
        RightLeft,
        Beam
    }

    /// <summary>
    /// The part of the pre-3D box a touch or the trackball edits.
    /// </summary>
    public enum EditingIndicator
    {
        None,
        Whole,
        VolumeBoundary,
        VolumeBoundaryEdge,
        RenderRoi,
        RenderVolume,
        RenderDirection
    }
}

namespace Alsaren.Models.FourDMode
{
    using Alsaren.Models.SpecificImpl.FourDMode;

    public class RenderRoiData : UpdateObjectBase
    {
        public RenderRoiData()
        {
            Width = Height = 1;
            CurvePoints = new Point[0];
        }

        public RenderViewDirection RenderDirection { get; set; }

        public double VolumeSweepAngle { get; set; }

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool ShowCurve { get; set; }

        public Point CurveControlPoint { get; set; }

        public IEnumerable<Point> CurvePoints { get; set; }
    }

    public class Convex3DRoi : ConvexRoi
    {
        private EditingIndicator _editPart;

        public Convex3DRoi() : base("Convex3DRoi")
        {
            RenderRoiData = new RenderRoiData();
        }

        public event EventHandler EditPartChanged;

        public RenderRoiData RenderRoiData { get; private set; }

        public EditingIndicator EditPart
        {
            get { return _editPart; }
            set
            {
                _editPart = value;
                EditPartChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
