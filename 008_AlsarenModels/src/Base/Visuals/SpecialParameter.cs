namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// A special value in calculation panel.
    /// </summary>
    public class SpecialParameter
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Gets the unit.
        /// </summary>
        public string Unit { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecialParameter"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="unit">The unit.</param>
        public SpecialParameter(string name, string value, string unit)
        {
            // Value and Unit are kept as strings, exactly as they will be displayed.
            Unit = unit;
            Value = value;
            Name = name;
        }
    }
}
