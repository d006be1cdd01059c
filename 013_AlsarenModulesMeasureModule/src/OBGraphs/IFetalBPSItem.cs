// Written for the build: declared nowhere in the sources; only the members its callers use.
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ExamInfoModule;
namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public interface IFetalBPSItem : INamedObject<string>
    {
        IReadableList<IFetalBPSPoint> Points { get; }
    }
}
