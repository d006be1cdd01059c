using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// IEnumerable的扩展方法类
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// 批量添加项目
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection">目标集合</param>
        /// <param name="items">添加的项目</param>
        /// <returns>目标集合</returns>
        public static Collection<T> AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            // Both checks run before anything is added, so a null argument leaves the collection
            // unchanged.
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            foreach (T t in items)
            {
                collection.Add(t);
            }
            return collection;
        }

        /// <summary>
        /// Returns the value of the greatest elements of a sequence according to a specified selector.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="source"></param>
        /// <param name="value"></param>
        /// <returns>返回可枚举的最大匹配项（支持空枚举）</returns>
        public static IEnumerable<TSource> MaxItems<TSource, TValue>(this IEnumerable<TSource> source, Func<TSource, TValue> value)
        {
            return CompareItems(source, value, true);
        }

        /// <summary>
        /// Returns the value of the greatest elements of a sequence according to a specified selector.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="comparison"></param>
        /// <returns>返回可枚举的最大匹配项（支持空枚举）</returns>
        public static IEnumerable<TSource> MaxItems<TSource>(this IEnumerable<TSource> source, Comparison<TSource> comparison)
        {
            return CompareItems(source, comparison, true);
        }

        /// <summary>
        /// Returns the value of the smallest elements of a sequence according to a specified selector.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="source"></param>
        /// <param name="value"></param>
        /// <returns>返回可枚举的最小匹配项（支持空枚举）</returns>
        public static IEnumerable<TSource> MinItems<TSource, TValue>(this IEnumerable<TSource> source, Func<TSource, TValue> value)
        {
            return CompareItems(source, value, false);
        }

        /// <summary>
        /// Returns the value of the smallest elements of a sequence according to a specified selector.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="comparison"></param>
        /// <returns>返回可枚举的最小匹配项（支持空枚举）</returns>
        public static IEnumerable<TSource> MinItems<TSource>(this IEnumerable<TSource> source, Comparison<TSource> comparison)
        {
            return CompareItems(source, comparison, false);
        }

        private static IEnumerable<TSource> CompareItems<TSource, TValue>(IEnumerable<TSource> source, Func<TSource, TValue> value,
            bool maxValues)
        {
            // Keys compare with the default comparer of TValue, and the selector runs again on
            // every comparison rather than once per item.
            return CompareItems(source, (s1, s2) => Comparer<TValue>.Default.Compare(value(s1), value(s2)), maxValues);
        }

        private static IEnumerable<TSource> CompareItems<TSource>(IEnumerable<TSource> source, Comparison<TSource> comparison,
            bool maxValues)
        {
            Validator.CheckArgumentNotNull(source, "source");
            // This is the sign of comparison(current best, item) meaning the item beats the best:
            // -1 when seeking the largest, 1 for the smallest.
            int relativeResult = maxValues ? -1 : 1;

            var maxItems = new List<TSource>();
            // The source is enumerated only once here; an empty source returns an empty list
            // rather than throwing.
            var items = source.ToList();
            if (items.Count != 0)
            {
                // The first item is compared with itself, giving 0, so it is always the first
                // entry added.
                TSource firstItem = items[0];
                foreach (TSource item in items)
                {
                    // Math.Sign folds any comparer result to -1, 0 or 1 so it can match
                    // relativeResult.
                    int result = Math.Sign(comparison(firstItem, item));
                    if (result == 0) //positive value is min, negative value is max
                    {
                        maxItems.Add(item);
                    }
                    else if (result == relativeResult)
                    {
                        // A better item becomes the new reference and drops earlier ties. For the
                        // largest of keys 3, 5, 2, 5, both 5s are returned in source order.
                        firstItem = item;
                        maxItems.Clear();
                        maxItems.Add(item);
                    }
                }
            }
            return maxItems;
        }
    }
}
