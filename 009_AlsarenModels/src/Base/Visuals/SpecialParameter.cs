/*
 * A named group holding a list of name, value and unit string entries. Each entry is fixed once
 * built, while the group's list stays open for adding.
 */
using System.Collections.Generic;

namespace Alsaren.Models.Base.Visuals
{
    public class SpecialParameterGroup
    {
        public string Name { get; private set; }
        public IList<SpecialParameter> Parameters { get; private set; }


        public SpecialParameterGroup(string name)
        {
            Name = name;
            Parameters = new List<SpecialParameter>();
        }
    }

    public class SpecialParameter
    {
        public string Name { get; private set; }

        public string Value { get; private set; }

        public string Unit { get; private set; }

        /// <summary>
        /// Any argument may be null; nothing is checked.
        /// </summary>
        public SpecialParameter(string name, string value, string unit)
        {
            Unit = unit;
            Value = value;
            Name = name;
        }
    }
}
