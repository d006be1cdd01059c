namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data
{
    // Written for the build (declared nowhere; the carotid display's canvas and shapes use them): the carotid
    // measure layer's points and mouse actions, in the coordinates of the measure canvas.

    /// <summary>
    /// A point on the measure canvas.
    /// </summary>
    public class MeasureCarotidPoint
    {
        public MeasureCarotidPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public enum MouseActionEnum
    {
        Move,
        Pressed,
        Released
    }

    /// <summary>
    /// What the mouse did on the measure canvas, and where.
    /// </summary>
    public class MouseActionArgs
    {
        public MouseActionArgs(MouseActionEnum action, MeasureCarotidPoint point)
        {
            Action = action;
            Point = point;
        }

        public MouseActionEnum Action { get; }

        public MeasureCarotidPoint Point { get; }
    }
}
