/*
 * Turns a velocity indicator adorner's numeric velocity into display text and a brush for the
 * view. On each update from the synchronized adorner base, the velocity is formatted with two
 * decimals plus the unit's description. Only when the PViewAdvancedFeatures boolean system setting
 * is on is its magnitude compared with the adorner's high quality interval to pick red, green or
 * yellow; otherwise the brush is yellow.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.AdditionalFeatures.PView;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.ViewModels.RenderModule.Adorners.PView
{
    public class VelocityIndicatorViewModel : SychroAdornerViewModel<PViewVelocityIndicator>
    {
        private string _velocity;
        private Brush _velocityColor;

        public string Velocity
        {
            get
            {
                return _velocity;
            }
            private set
            {
                // Compares string values, so setting the same text again on each update raises no
                // PropertyChanged.
                if (_velocity!=value)
                {
                    _velocity = value;
                    RaisePropertyChanged(() => Velocity);
                }
            }
        }

        public Brush VelocityColor
        {
            get
            {
                return _velocityColor;
            }
            private set
            {
                // Reference comparison: a notification is raised only when a different Brush
                // object is assigned.
                if (_velocityColor!=value)
                {
                    _velocityColor = value;
                    RaisePropertyChanged(()=>VelocityColor);
                }
            }
        }
        public VelocityIndicatorViewModel(PViewVelocityIndicator adorner, IViewPort viewPort) : base(adorner, viewPort)
        {
        }
        protected override void OnUpdate(bool viewPortChanged)
        {
            // Uses the UI culture, so the decimal separator follows the display language; for
            // example, 1.5 becomes "1.50" in en-US and "1,50" in de-DE, followed by the unit
            // description.
            var c = System.Globalization.CultureInfo.CurrentUICulture;
            Velocity = string.Format(c, "{0:f2}{1}", Adorner.Velocity, Adorner.Unit.GetDescription());
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // The setting is read on every update, so changing it takes effect at the next update;
            // a missing or non-boolean parameter counts as off.
            var xParameter = systemSettingManager.Parameters.TryGetItem("PViewAdvancedFeatures") as BoolParameter;
            if (xParameter != null && xParameter.Value) {
                // Direction is ignored. With Min 2 and Max 5, a velocity of -6 gives 6 > 5, which
                // is red; 1.2 is green; 3, or exactly 2 or 5, is yellow.
                var xVelocity = Math.Abs(Adorner.Velocity);
                if (xVelocity > Adorner.HighQualityInterval.Max)
                {
                    VelocityColor = Brushes.Red;
                }
                else if (xVelocity < Adorner.HighQualityInterval.Min)
                {
                    VelocityColor = Brushes.Green;
                }
                else
                {
                    VelocityColor = Brushes.Yellow;
                }
            }
            else
            {
                // With advanced features off, the color is yellow whatever the velocity.
                VelocityColor = Brushes.Yellow;
            }

        }
    }
}
