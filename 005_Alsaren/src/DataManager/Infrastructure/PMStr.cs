/*
 * Holds shared property-name strings and turns a RecordParams value into a text id, either its
 * mapped name or its number, chosen by a setting.
 */
using Alsaren.Infrastructure;
using System.Globalization;

namespace Alsaren.DataManager.Infrastructure {
    /// <summary> to unify property name only.
    /// </summary>
    public class PMStr {
        public const string Display = "Display";
        /// <summary> Property: MinCineSpeed; Mode: *;
        /// </summary>
        public static string MinCineSpeed = "MinCineSpeed";
        /// <summary> Property: MaxCineSpeed; Mode: *;
        /// </summary>
        public static string MaxCineSpeed = "MaxCineSpeed";
        private static bool _resourceChecked;
        private static bool _useParamNameInEtc;
        /// <summary>
        /// The FactoryDebug/UseParamNameInEtc setting is read once, with false as the fallback, and
        /// cached for later calls; with it off, a value of 42 gives "42" regardless of culture.
        /// </summary>
        internal static string ToResourceId(RecordParams enumValue) {
            if (!_resourceChecked) {
                _useParamNameInEtc = ResourceManager.GetValue<bool>("FactoryDebug", "UseParamNameInEtc", false);
                _resourceChecked = true;
            }
            if (_useParamNameInEtc) {
                return VName.ToDesc(enumValue);
            } else {
                return ((int)enumValue).ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
