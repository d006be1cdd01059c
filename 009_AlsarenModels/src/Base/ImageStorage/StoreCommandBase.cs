/*
 * Base for store commands that carries the parameter key. The key is exposed only through
 * INamedObject.Name, which a NamedList can index by. Create builds the typed StoreCommand.
 */
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// 存图/存视频配置
    /// </summary>
    public abstract class StoreCommandBase : INamedObject<StoreParameterEnum>
    {
        private readonly StoreParameterEnum _key;

        protected StoreCommandBase(StoreParameterEnum key)
        {
            _key = key;
        }

        /// <summary>
        /// Explicit implementation: code holding a StoreCommandBase reads the key only after
        /// casting to the interface.
        /// </summary>
        StoreParameterEnum INamedObject<StoreParameterEnum>.Name
        {
            get { return _key; }
        }

        public static StoreCommand<T> Create<T>(StoreParameterEnum key, T value)
        {
            return new StoreCommand<T>(key, value);
        }
    }
}
