/*
 * Abstract base for calculators whose items produce a single output keyed "Volume". The
 * constructors only pass the measure item to Calculator<T>.
 */
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal abstract class VolumeCalBase<T> : Calculator<T> where T : IMeasureItem
    {
        internal VolumeCalBase() { }

        protected internal override string[] SupportedOutputKeys
        {
            get { return new[] { "Volume" }; }
        }

        protected VolumeCalBase(T measureItem)
            : base(measureItem)
        {
        }
    }
}
