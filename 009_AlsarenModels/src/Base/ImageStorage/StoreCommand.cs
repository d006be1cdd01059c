/*
 * Pairs a store parameter key with a read-only value of type T; ExtraCommand reads the value back
 * through IStoreCommand<T>.
 */
namespace Alsaren.Models.Base.ImageStorage
{
    public class StoreCommand<T> : StoreCommandBase, IStoreCommand<T>
    {
        private readonly T _value;

        public T Value
        {
            get { return _value; }
        }

        public StoreCommand(StoreParameterEnum key, T value)
            : base(key)
        {
            _value = value;
        }
    }
}
