/*
 * Describes an on/off parameter with two steps that creates BoolParameter instances.
 */
using System;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    public class BoolMeta : ParameterMeta
    {
        public BoolMeta(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        public override object GetDefault(string defaultValue)
        {
            // Only "false" in any letter case or "0" yields false; every other text, including an
            // empty string, yields true.
            if (defaultValue.Equals("false", StringComparison.InvariantCultureIgnoreCase)
                || defaultValue == "0")
            {
                return false;
            }
            return true;
        }

        public override ParameterBase CreateParameter()
        {
            var param = new BoolParameter(this);
            return param;
        }

        public override int GetSteps()
        {
            return 2;
        }
    }

}
