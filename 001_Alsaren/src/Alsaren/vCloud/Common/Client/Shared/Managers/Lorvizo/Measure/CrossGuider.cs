/*
 * Keeps one draggable point inside a RegionRect and stores it as scaled coordinates in
 * ScaleTouchPoint. RealTouchX and RealTouchY convert those coordinates back through the rectangle.
 * Move turns a real position into scaled coordinates using the current draw-manager scale.
 * DrawingShape and TextRectangle use one of these for each point the user positions.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure
{
    public class CrossGuider : IShape
    {
        public static readonly float CenterCrossOffset;
        private IDrawManager _drawManager;

        static CrossGuider()
        {
            // On Windows the offset is 5 device-independent units converted to pixels; on other
            // platforms it is a fixed 13.
            if(AppManager.Instance.GetManager<IPlatformManager>().OSType == OSType.Windows)
            {
                CenterCrossOffset = DisplayHelper.DipToPixels(5f);
            }
            else
            {
                CenterCrossOffset = 13;
            }
        }

        public CrossGuider(RegionRect regionRect)
        {
            _drawManager = AppManager.Instance.GetManager<IDrawManager>();
            
            RegionRect = regionRect;

            // Either draw-manager offset larger than 1e-7 in magnitude shifts the starting point
            // away from (0.5, 0.5). For example, OffsetX 0.1 and OffsetY 0 give (0.4, 0.5).
            if (System.Math.Abs(_drawManager.OffsetY) > 0.0000001 ||
                System.Math.Abs(_drawManager.OffsetX) > 0.0000001)
            {
                var offsetX = _drawManager.OffsetX;
                var offsetY = _drawManager.OffsetY;

                ScaleTouchPoint = new TouchPoint(0.5f - offsetX, 0.5f - offsetY);
            }
            else
            {
                ScaleTouchPoint = new TouchPoint(0.5f, 0.5f);
            }
            IsActive = true;
        }

        public CrossGuider(RegionRect rect, float scaleX, float scaleY)
        {
            // This constructor does not set _drawManager, so GetScaleX and GetScaleY fetch it
            // lazily on the first Move.
            RegionRect = rect;
            ScaleTouchPoint = new TouchPoint(scaleX, scaleY);
            IsActive = true;
        }

        public TouchPoint ScaleTouchPoint { get; }

        public RegionRect RegionRect { get; }

        public bool IsActive { get; set; }

        public float RealTouchX => ScaleTouchPoint.GetRealX(RegionRect);

        public float RealTouchY => ScaleTouchPoint.GetRealY(RegionRect);

        public void Move(float x, float y)
        {
            // ScaleTouchPoint has no setter, but the TouchPoint it holds is changed in place.
            ScaleTouchPoint.X = GetScaleX(x);
            ScaleTouchPoint.Y = GetScaleY(y);
        }
        
        private float GetScaleX(float x)
        {
            if (_drawManager == null)
            {
                _drawManager = AppManager.Instance.GetManager<IDrawManager>();
            }
            // For example, with Left 100, Width 400 and Scale 1, x = 300 gives 0.5. With Scale 2,
            // the same x gives 1.0.
            return (x - RegionRect.Left)/(RegionRect.Width/_drawManager.Scale);
        }
        private float GetScaleY(float y)
        {
            if (_drawManager == null)
            {
                _drawManager = AppManager.Instance.GetManager<IDrawManager>();
            }
            return (y - RegionRect.Top)/(RegionRect.Height/_drawManager.Scale);
        }
    }
}
