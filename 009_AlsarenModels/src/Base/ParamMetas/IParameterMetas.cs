namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// The parameter metas of one meta mode.
    /// </summary>
    public interface IParameterMetas
    {
    }
}
