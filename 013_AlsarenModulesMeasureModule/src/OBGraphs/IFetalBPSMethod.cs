// Written for the build: declared nowhere in the sources; only the members its callers use.
using System.Collections.Generic;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public interface IFetalBPSMethod : INamedObject<string>
    {
        INamedList<IFetalBPSItem> Parameters { get; }

        IFetalBPSResult FindResult(IList<IFetalBPSPoint> points);
    }
}
