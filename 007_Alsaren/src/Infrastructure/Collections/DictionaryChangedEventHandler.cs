/*
 * Declares a change callback for dictionaries whose values are reference types keyed by name.
 */
namespace Alsaren.Infrastructure.Collections
{
    public delegate void DictionaryChangedEventHandler<TKey, TValue>(object sender, DictionaryChangedArgs<TKey, TValue> e)
        where TValue : class, INamedObject<TKey>;
}
