/*
 * Parameter meta for text values: its default is the given string unchanged, its text form is its
 * name, and it creates StringParameter instances bound to itself.
 */
using Alsaren.Models.Base.Parameters;


namespace Alsaren.Models.Base.ParamMetas
{
    public class StringMeta : ParameterMeta
    {
        public StringMeta(string name)
        {
            this.Name = name;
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
