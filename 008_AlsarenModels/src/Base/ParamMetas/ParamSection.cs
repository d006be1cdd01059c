/*
 * Base for a named section that stores parameters from parsed lines.
 */
namespace Alsaren.Models.Base.ParamMetas
{
    public abstract class ParamSection
    {
        public string Name { get; protected set; }

        public abstract bool AddParam(string name, string valueToBeParsed);
    }
}
