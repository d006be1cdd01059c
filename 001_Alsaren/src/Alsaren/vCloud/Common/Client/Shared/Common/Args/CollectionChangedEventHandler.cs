/*
 * Generic handler signature for collection change notifications typed by T.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Args
{
    public delegate void CollectionChangedEventHandler<T>(object sender, CollectionChangedArgs<T> e);
}
