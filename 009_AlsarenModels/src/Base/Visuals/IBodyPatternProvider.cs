/*
 * Checks a body pattern image path, returning a bool and giving the full path through the out
 * parameter.
 */
namespace Alsaren.Models.Base.Visuals
{
    public interface IBodyPatternProvider
    {
        bool Validate(string bodyPatternImagePath, out string fullPath);
    }
}
