/*
 * Text annotation positioned by one CrossGuider. The constructor starts in Create, or in Start
 * when isInputText is true. The first AssignRelativeTouchPoint call moves a Create shape to the
 * touch point and switches it to Start. Finished freezes the text. Drags may go up to Distance
 * points outside the region. TouchPoint, also defined here, records the draw-manager scale at
 * creation.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure
{
    public sealed class TextRectangle: ITextShape
    {
        private const int Distance = 100;
        private readonly CrossGuider _crossGuider;
        private TouchPoint _relativeTouchPoint;
        private TouchPoint _relativeStartTouchPoint;
        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                // After Finished the text can no longer change, and assigning an equal value does
                // nothing.
                if (Equals(_text, value) || State == TextShapeState.Finished)
                {
                    return;
                }
                _text = value;
            }
        }

        public int Width { get; }

        public int Height { get; }

        public RegionRect RegionRect { get; }

        public TextShapeState State { get; private set; }
        public bool IsFinished => State == TextShapeState.Finished;

        public TextRectangle(RegionRect regionRect, bool isInputText)
        {
            State = isInputText ? TextShapeState.Start : TextShapeState.Create;
            Width = 60;

            Height = 48;

            RegionRect = regionRect;

            _crossGuider = new CrossGuider(RegionRect);

        }

        public void Move(float x, float y)
        {
            // Same relative drag as DrawingShape.Move: the guider moves by the finger's
            // displacement since the anchor was set.
            x = _relativeStartTouchPoint.X - (_relativeTouchPoint.X - x);
            y = _relativeStartTouchPoint.Y - (_relativeTouchPoint.Y - y);
            if (!IsValidEndPoint(x, y))
            {
                return;
            }
            _crossGuider.Move(x, y);
        }

        private bool IsValidEndPoint(float x, float y)
        {
            // For example, with Left 0 and Width 400, x may range from -100 to 500.
            if (x >= RegionRect.Left - Distance && x <= RegionRect.Left + RegionRect.Width + Distance &&
                y >= RegionRect.Top - Distance && y <= RegionRect.Top + RegionRect.Height + Distance)
            {
                return true;
            }
            return false;
        }

        public void Finished()
        {
            State = TextShapeState.Finished;
        }

        public bool CanFinish()
        {
            // Only a shape in Start can finish, so a shape still in Create first needs a touch
            // through AssignRelativeTouchPoint.
            return State == TextShapeState.Start;
        }

        public void AssignRelativeTouchPoint(float x, float y)
        {
            if (State == TextShapeState.Create)
            {
                State = TextShapeState.Start;
                // Moves the guider to the first touch before the anchor is captured, so the drag
                // starts from the touched point.
                _crossGuider.Move(x, y);
            }
            _relativeTouchPoint = new TouchPoint(x, y);
            _relativeStartTouchPoint = new TouchPoint(_crossGuider.RealTouchX, _crossGuider.RealTouchY);
        }

        public TouchPoint GetAnnotationPoint()
        {
            return new TouchPoint(_crossGuider.RealTouchX, _crossGuider.RealTouchY);
        }
    }

    public class TouchPoint
    {
        public float Scale { get; }

        public float X { get; set; }

        public float Y { get; set; }

        public TouchPoint(float x, float y)
        {
            // Each point captures the draw-manager scale current at construction; X and Y stay
            // mutable so that CrossGuider.Move can update them in place.
            var drawManager = AppManager.Instance.GetManager<IDrawManager>();

            X = x;
            Y = y;
            Scale = drawManager.Scale;
        }
    }
}
