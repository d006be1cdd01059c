/*
 * Keeps a rectangle geometry for a logo mark adorner in step with where the LogoMark model places
 * itself against a visual. While active it listens to the visual's RegionChanged event. Each
 * update asks the model for its location in the viewport. Only when that location is non-empty and
 * differs from the last one does it rebuild Geometry and raise a property change for it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.Adorners.ScaleBars;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using Rectangle = Alsaren.Modules.RenderModule.View.Adorners.Geometries.Rectangle;

namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    public class LogoMarkViewModel : SychroAdornerViewModel<LogoMark>
    {
        private IVisual _visual;
        /// <summary>
        /// The last non-empty location turned into Geometry; comparing against it means an
        /// unchanged location raises no notification.
        /// </summary>
        private Rect _lastLocation;

        public IAdornerGeometry Geometry { get; private set; }

        public LogoMarkViewModel(LogoMark logoMark, IVisual visual, IViewPort viewPort)
            : base(logoMark, viewPort)
        {
            _visual = visual;
        }

        /// <summary>
        /// Subscription follows IsActive, so region changes of the visual only trigger updates
        /// while the view model is active.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                _visual.RegionChanged += VisualOnRegionChanged;
            }
            else
            {
                _visual.RegionChanged -= VisualOnRegionChanged;
            }
        }

        void VisualOnRegionChanged(object sender, EventArgs e)
        {
            OnUpdate(false);
        }

        protected override void OnUpdate(bool viewPortChanged)
        {
            if (_visual != null)
            {
                // The model computes the location; a Rect.Empty result leaves the previous
                // Geometry in place.
                var location = Adorner.UpdateLocation(ViewPort, _visual);
                if (location != Rect.Empty)
                {
                    if (_lastLocation != location)
                    {
                        _lastLocation = location;
                        Geometry = new Rectangle(location.TopLeft, location.TopRight, location.BottomLeft, location.BottomRight);
                        RaisePropertyChanged(() => Geometry);
                    }
                }
            }            
        }
    }
}
