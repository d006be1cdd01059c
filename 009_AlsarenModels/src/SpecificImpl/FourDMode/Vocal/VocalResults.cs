// Written for the build: declared nowhere in the sources. The VOCAL results adorner (read by the touch panel's
// VocalResultsViewModel): the measured volume and surface, in the unit BaseUnit names (mm: mm³ and mm²).
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.SpecificImpl.FourDMode.Vocal
{
    public class VocalResults : SychroAdorner
    {
        public VocalResults() : base("VocalResults")
        {
            BaseUnit = Unit.mm;
        }

        public Unit BaseUnit { get; set; }

        public double VolSize { get; set; }

        public double SurfaceSize { get; set; }
    }
}
