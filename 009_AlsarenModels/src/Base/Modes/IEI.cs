// Written for the build: declared nowhere in the sources. The elasto-imaging (EI) mode, which the measure
// module (013) files under its own measure mode; no mode of the models is one yet.
namespace Alsaren.Models.Base.Modes
{
    public interface IEI
    {
    }
}
