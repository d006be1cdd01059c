/*
 * Exposes a settable ParameterMetaPriority for a mode parameter's meta.
 */
namespace Alsaren.Models.Base.ParamMetas
{
    public interface IModeParameterMeta
    {
        ParameterMetaPriority Priority { get; set; }

    }
}
