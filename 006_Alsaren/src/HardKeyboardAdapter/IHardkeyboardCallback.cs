using Alsaren.Infrastructure.Enums;

namespace HardKeyboardAdapter
{
    public interface IHardkeyboardCallback
    {
        void Rotate(SpecialKeyId id, int val);

        /// <summary>
        /// tcgValues arrives as a single string.
        /// </summary>
        void TGC(string tcgValues);

        /// <summary>
        /// A key of the keyboard (or a foot switch on it) pressed, with 1 or a spin button's step, or
        /// released, with 0.
        /// </summary>
        void Key(ManagedParamIds id, int value);
    }
}
