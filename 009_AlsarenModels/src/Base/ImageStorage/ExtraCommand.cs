/*
 * Keeps store commands in a list keyed by StoreParameterEnum and reads their values back as typed
 * results. GetValue calls TryGetValue and uses the given default when that call returns false.
 * TryGetValue succeeds only when the item found under the key can be cast to IStoreCommand<T>. An
 * exception during the lookup is logged and treated as no value.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.ImageStorage
{
    public class ExtraCommand : IExtraCommand
    {
        public NamedList<StoreParameterEnum, StoreCommandBase> Commands { get; private set; }

        public ExtraCommand()
        {
            Commands = new NamedList<StoreParameterEnum, StoreCommandBase>();
        }

        public T GetValue<T>(StoreParameterEnum key, T defaultValue)
        {
            T result;
            if (!this.TryGetValue(key, out result))
            {
                result = defaultValue;
            }
            return result;
        }

        public bool TryGetValue<T>(StoreParameterEnum key, out T value)
        {
            try
            {
                // A command stored with a different value type gives null from the cast, so asking
                // with the wrong T returns false instead of throwing an invalid cast.
                var parameter = Commands.TryGetItem(key) as IStoreCommand<T>;
                if (parameter != null)
                {
                    value = parameter.Value;
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLineError("Failed get value of Command:{0} ,ex:{1}", key, ex);
            }

            value = default(T);
            return false;
        }
    }
}
