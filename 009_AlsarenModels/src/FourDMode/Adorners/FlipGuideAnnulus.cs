// Written for the build: declared nowhere in the sources. The ring the 4D touch rotation draws on the render: the
// bottom-right corner of the area it turns in, where the finger is, and the angle the finger has turned it by;
// AdornerChanged tells the view the finger has moved or started turning, AngleDeltaChanged the rotation that the
// angle has changed.
using System;
using System.Windows;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.FourDMode.Adorners
{
    public class FlipGuideAnnulus : SychroAdorner
    {
        private Point _touchTrackPosition;
        private double _angleDelta;
        private bool _isRotateAxisStart;

        public FlipGuideAnnulus() : base("FlipGuideAnnulus")
        {
        }

        public event EventHandler AdornerChanged;

        public Point AreaBottomRight { get; set; }

        /// <summary>
        /// Raised on each change of AngleDelta: the 4D touch rotation turns the volume by it.
        /// </summary>
        public event EventHandler AngleDeltaChanged;

        public double AngleDelta
        {
            get { return _angleDelta; }
            set
            {
                _angleDelta = value;
                AngleDeltaChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set when a finger goes down on the ring to start turning the volume about its axis.
        /// </summary>
        public bool IsRotateAxisStart
        {
            get { return _isRotateAxisStart; }
            set
            {
                _isRotateAxisStart = value;
                AdornerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Point TouchTrackPosition
        {
            get { return _touchTrackPosition; }
            set
            {
                _touchTrackPosition = value;
                AdornerChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
