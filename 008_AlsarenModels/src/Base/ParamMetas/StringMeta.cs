/*
 * Parameter meta for plain strings: named at construction, shown by that name, returns the given
 * default text unchanged and creates a StringParameter bound to itself.
 */
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    public class StringMeta : ParameterMeta
    {
        public StringMeta(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        public override object GetDefault(string defaultValue)
        {
            return defaultValue;
        }

        public override ParameterBase CreateParameter()
        {
            return new StringParameter(this);
        }
    }
}
