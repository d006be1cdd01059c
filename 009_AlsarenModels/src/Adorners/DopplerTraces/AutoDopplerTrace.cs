// Written for the build: declared nowhere in the sources. The live automatic Doppler trace on a spectrum: the
// trace kind, the heart cycles averaged, the maximum and mean lines and the cardiac cycles found, as the render
// module's AutoDopplerTraceViewModel turns them into a DopplerTraceGeometry.
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Models.Adorners.DopplerTraces
{
    public class AutoDopplerTrace : SychroAdorner
    {
        public AutoDopplerTrace() : base("AutoDopplerTrace")
        {
            MaxTraceLine = new List<DPoint>();
            MeanTraceLine = new List<DPoint>();
            CardiacCycles = new List<CardiacCycle>();
        }

        public ASEType TraceType { get; set; }

        public int AvgHeartCycle { get; set; }

        public IEnumerable<DPoint> MaxTraceLine { get; set; }

        public IEnumerable<DPoint> MeanTraceLine { get; set; }

        public IEnumerable<CardiacCycle> CardiacCycles { get; set; }

        public bool ShowValideCycle { get; set; }
    }
}
