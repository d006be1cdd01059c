namespace HardKeyboardAdapter
{
    public interface IHardkeyboardCallback
    {
        void Rotate(SpecialKeyId id, int val);

        /// <summary>
        /// tcgValues arrives as a single string.
        /// </summary>
        void TGC(string tcgValues);
    }
}
