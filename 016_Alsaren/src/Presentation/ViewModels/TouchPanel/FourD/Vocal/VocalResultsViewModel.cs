/*
 * Formats the volume and surface results of a vocal measurement adorner as display strings
 * whenever the adorner updates. It raises a change notification for each property.
 */
using System;
using System.Globalization;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Models.SpecificImpl.FourDMode;
using Alsaren.Models.SpecificImpl.FourDMode.Vocal;

namespace Alsaren.Presentation.ViewModels.TouchPanel.FourD.Vocal
{
    public class VocalResultsViewModel : SychroAdornerViewModel<VocalResults>
    {
        public String VolSize { get; private set; }

        public String SurfaceSize { get; private set; }

        public VocalResultsViewModel(VocalResults adorner)
            : base(adorner)
        {

        }
        protected override void OnUpdate(bool viewPortChanged)
        {
            base.OnUpdate(viewPortChanged);

            // Only millimetre base units are handled, so the fixed divisors below are valid; any
            // other unit throws.
            if (Adorner.BaseUnit != Unit.mm)
            {
                throw new NotSupportedException("Not supported Vocal measure result.");
            }

            // The raw volume is treated as mm³; dividing by 1000 gives cm³, so 2500 shows as
            // "Volume: 2.50" followed by the cm³ unit description.
            VolSize = string.Format(CultureInfo.CurrentCulture, "Volume: {0:F2}{1}", ((double)Adorner.VolSize) / 1000.0, Unit.cm3.GetDescription());
            // The raw surface is treated as mm²; dividing by 100 gives cm², so 350 shows as
            // "Surface: 3.50" followed by the cm² unit description.
            SurfaceSize = string.Format(CultureInfo.CurrentCulture, "Surface: {0:F2}{1}", ((double)Adorner.SurfaceSize) / 100.0, Unit.cm2.GetDescription());

            RaisePropertyChanged(() => VolSize);
            RaisePropertyChanged(() => SurfaceSize);
        }
    }
}
