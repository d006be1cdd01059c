namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// see <see cref="CollectionChangedEventHandler{T}"/>
    /// </summary>
    public enum CollectionChangedAction
    {
        /// <summary>
        /// Reset means the whole collection changed, not a single element.
        /// </summary>
        Add,
        Remove,
        Replace,
        Reset
    }

    /// <summary>
    /// 集合相关的事件
    /// </summary>
    public delegate void CollectionChangedEventHandler<T>(object sender, CollectionChangedArgs<T> e);  // 集合中元素发生变化时触发事件


    /// <summary>
    /// INamedObject<TKey>对象为值的map变化时触发的事件
    /// TKey-Key字段的类型
    /// TValue-Value字段的类型
    /// </summary>
    public delegate void DictionaryChangedEventHandler<TKey,TValue>(object sender, DictionaryChangedArgs<TKey,TValue> e) where TValue:class ,INamedObject<TKey>;
}
