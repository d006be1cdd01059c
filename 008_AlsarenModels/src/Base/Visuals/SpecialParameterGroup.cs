using System.Collections.Generic;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// A group of special parameters
    /// </summary>
    public class SpecialParameterGroup
    {
        /// <summary>
        /// Gets the parameter's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets a observable collection of parameters.
        /// </summary>
        public IList<SpecialParameter> Parameters { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecialParameterGroup"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public SpecialParameterGroup(string name)
        {
            Name = name;
            // Always starts empty; callers add parameters to this list directly.
            Parameters = new List<SpecialParameter>();
        }
    }
}
