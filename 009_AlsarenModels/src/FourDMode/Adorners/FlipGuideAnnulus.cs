// Written for the build: declared nowhere in the sources. The ring the 4D touch rotation draws on the render: the
// bottom-right corner of the area it turns in, where the finger is, and the angle the finger has turned it by;
// AdornerChanged tells the view the finger has moved.
using System;
using System.Windows;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.FourDMode.Adorners
{
    public class FlipGuideAnnulus : SychroAdorner
    {
        private Point _touchTrackPosition;

        public FlipGuideAnnulus() : base("FlipGuideAnnulus")
        {
        }

        public event EventHandler AdornerChanged;

        public Point AreaBottomRight { get; set; }

        public double AngleDelta { get; set; }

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
