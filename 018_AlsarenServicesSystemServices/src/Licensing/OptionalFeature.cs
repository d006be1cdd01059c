/*
 * Holds a feature's name and its OptionalFeatureType, and turns into text as just the name.
 */
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Services.SystemServices.Licensing
{
    public class OptionalFeature
    {
        public string Name { get; set; }
        public OptionalFeatureType Type { get; set; }

        /// <summary>
        /// Returns Name as is, so a feature with no name set gives null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
