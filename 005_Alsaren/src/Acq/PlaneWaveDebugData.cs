/*
 * Immutable set of plane-wave debug settings. Each nullable flag can be null, meaning unset,
 * besides true or false, and the three numbers are stored unchecked.
 */
namespace Alsaren.Acq
{
    public class PlaneWaveDebugData
    {
        public PlaneWaveDebugData(bool? isFixAngle, int angleNum, int angle, bool? isFixSln, int sln)
        {
            this.IsFixAngle = isFixAngle;
            this.AngleNum = angleNum;
            this.Angle = angle;
            this.IsFixSln = isFixSln;
            this.Sln = sln;
        }

        public bool? IsFixAngle { get; }

        public int AngleNum { get; }

        public int Angle { get; }

        public bool? IsFixSln { get; }

        public int Sln { get; }
    }
}
