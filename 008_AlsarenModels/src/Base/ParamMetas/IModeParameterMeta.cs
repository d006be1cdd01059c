/*
 * Declares a settable meta Priority and ParameterScopeEnum, whose first member None is the zero
 * default.
 */
namespace Alsaren.Models.Base.ParamMetas
{
    public interface IModeParameterMeta
    {
        ParameterMetaPriority Priority { get; set; }
    }

    public enum ParameterScopeEnum
    {
        None,
        Acq,
        Record,
        ProcessManager,
        DM,
        Local
    }
}
