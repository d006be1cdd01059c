namespace Alsaren.Models.Base.Parameters
{
    /// <summary>
    /// Marks a parameter created at run time rather than from the metas.
    /// </summary>
    public interface IRuntimeParameter
    {
    }
}
