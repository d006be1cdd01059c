/*
 * Declares the callback that receives one item-level collection change and its sender.
 */
namespace Alsaren.Infrastructure.Collections
{
    public delegate void CollectionChangedEventHandler<T>(object sender, CollectionChangedArgs<T> e);
}
