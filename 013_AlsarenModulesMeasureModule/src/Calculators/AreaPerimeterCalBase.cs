/*
 * Abstract base for calculators whose items produce two outputs, keyed "Area" and "Perimeter". The
 * constructors only pass the measure item to Calculator<T>.
 */
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal abstract class AreaPerimeterCalBase<T> : Calculator<T> where T : IMeasureItem
    {
        internal AreaPerimeterCalBase() { }

        protected internal override string[] SupportedOutputKeys
        {
            get { return new[] { "Area", "Perimeter" }; }
        }

        protected AreaPerimeterCalBase(T measureItem)
            : base(measureItem)
        {
        }
    }
}
