/*
 * Base class for two-point measurement shapes. A shape begins with a start guider that is
 * selected, and StartEndCircleGuider then adds the end guider. AssignRelativeTouchPoint sets the
 * drag anchor that Move needs, so it must be called first because the anchors are null until then.
 * State moves from Start to Moving, then End, then Finished. Subclasses supply DisplayValue, the
 * end-point scaling and the validity check.
 */
using System;
using System.Linq.Expressions;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure
{
    public abstract class DrawingShape : ViewModel, IDrawingShape
    {
        public const int EndStartCrossOffset = 10;

        protected TouchPoint RelativeTouchPoint;
        protected TouchPoint RelativeStartTouchPoint;

        protected DrawingShape(int index, RegionRect regionRect)
        {
            var drawManager = AppManager.Instance.GetManager<IDrawManager>();
            Index = index;
            RegionRect = regionRect;
            // The scale is captured once here, so GetScaleX and GetScaleY here do not follow later
            // draw-manager scale changes, unlike CrossGuider.Move.
            Scale = drawManager.Scale;

            StartCrossGuider = new CrossGuider(RegionRect);
            SelectedCrossGuider = StartCrossGuider;
            State = DrawingShapeState.Start;
        }

        public float Scale { get; }

        public int Index { get; set; }

        public RegionRect RegionRect { get; }

        public CrossGuider StartCrossGuider { get; set; }

        public CrossGuider EndCrossGuider { get; set; }

        public CrossGuider SelectedCrossGuider { get; private set; }

        public DrawingShapeState State { get; protected set; }

        public bool IsFinished => State == DrawingShapeState.Finished;

        public abstract string DisplayValue { get; }

        public event EventHandler DisplayValueChanged;

        public event EventHandler EndCrossGuiderChanged;

        public virtual void Move(float x, float y)
        {
            State = DrawingShapeState.Moving;
            // The guider follows how far the finger moved, not where it is. For example, anchor
            // (200,150), guider at (210,160) and finger at (220,150) give a target of (230,160).
            x = RelativeStartTouchPoint.X - (RelativeTouchPoint.X - x);
            y = RelativeStartTouchPoint.Y - (RelativeTouchPoint.Y - y);
            // A target outside the region is ignored, but State has already become Moving.
            if (!IsValidEndPoint(x, y))
            {
                return;
            }
            SelectedCrossGuider.Move(x, y);
            OnDisplayValueChanged();
        }

        public void ActiveStartCrossGuider()
        {
            if (State == DrawingShapeState.Finished)
            {
                return;
            }

            StartCrossGuider.IsActive = true;
            if (EndCrossGuider != null)
            {
                EndCrossGuider.IsActive = false;
            }
            SelectedCrossGuider = StartCrossGuider;
        }

        public void ActiveEndCrossGuider()
        {
            if (State == DrawingShapeState.Finished)
            {
                return;
            }

            // Requires StartEndCircleGuider to have created the end guider; otherwise
            // EndCrossGuider is null here.
            EndCrossGuider.IsActive = true;
            StartCrossGuider.IsActive = false;
            SelectedCrossGuider = EndCrossGuider;
        }

        public virtual void StartEndCircleGuider(float x, float y)
        {
            // A point outside the region is replaced by the region's centre, so the end guider
            // always starts inside it.
            if (!IsValidEndPoint(x, y))
            {
                x = RegionRect.Left + RegionRect.Width / 2;
                y = RegionRect.Top + RegionRect.Height / 2;

            }
            var touchPoint = GetScaledEndPoint(x, y);
            var scaleX = touchPoint.X;
            var scaleY = touchPoint.Y;
            EndCrossGuider = new CrossGuider(RegionRect, scaleX, scaleY); ;
            EndCrossGuiderChanged?.Invoke(this, EventArgs.Empty);
            SelectedCrossGuider = EndCrossGuider;
            OnDisplayValueChanged();
        }

        public virtual void End()
        {
            // Deactivating a lone start guider makes CanEndCrossGuiderStart return true, which
            // allows the end guider to be placed next.
            if (SelectedCrossGuider == StartCrossGuider &&
                EndCrossGuider == null)
            {
                SelectedCrossGuider.IsActive = false;
            }
            State = DrawingShapeState.End;
        }

        public void AssignRelativeTouchPoint(float x, float y)
        {
            RelativeTouchPoint = new TouchPoint(x, y);
            RelativeStartTouchPoint = new TouchPoint(SelectedCrossGuider.RealTouchX, SelectedCrossGuider.RealTouchY);
        }

        public void Finished()
        {
            StartCrossGuider.IsActive = false;
            // Without an end guider, only the start guider is deactivated and the state is not set
            // to Finished.
            if (EndCrossGuider != null)
            {
                EndCrossGuider.IsActive = false;
                State = DrawingShapeState.Finished;
            }
        }

        public bool CanEndCrossGuiderStart()
        {
            return !StartCrossGuider.IsActive && EndCrossGuider == null;
        }

        public bool IsStartCorssGuiderSelected()
        {
            return SelectedCrossGuider == StartCrossGuider;
        }

        protected bool IsValidEndPoint(float x, float y)
        {
            // Bounds are inclusive, so points exactly on an edge count as inside.
            if (x >= RegionRect.Left && x <= RegionRect.Left + RegionRect.Width && y >= RegionRect.Top && y <= RegionRect.Top + RegionRect.Height)
            {
                return true;
            }
            return false;
        }
        protected float GetScaleX(float x)
        {
            return (x - RegionRect.Left) / (RegionRect.Width / Scale);
        }
        protected float GetScaleY(float y)
        {
            return (y - RegionRect.Top) / (RegionRect.Height / Scale);
        }

        protected double SqrtValue(double value1, double value2)
        {
            // Length of the hypotenuse rounded to 2 decimals; for example, (3, 4) gives 5.
            return Math.Round(Math.Sqrt(Math.Pow(Math.Abs(value1), 2) + Math.Pow(Math.Abs(value2), 2)), 2);
        }

        public bool CanFinish()
        {
            return State == DrawingShapeState.End;
        }
        
        protected abstract TouchPoint GetScaledEndPoint(float x, float y);

        public abstract bool IsValidShape();

        protected void OnDisplayValueChanged()
        {
            // Notifies only once an end guider exists, because the value has no second point
            // before that.
            if (EndCrossGuider != null)
            {
                OnPropertyChanged(() => DisplayValue);
            }
        }
    }
}
