/*
 * Extension helpers for collections: adding to a collection that may be null, indexed iteration,
 * fluent dictionary inserts and removal by predicate. Each helper works through its own interface
 * and shares no state with the others.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Mellatra
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Can be used even if the reference might be null.
        /// If the collection is null, it will create a new collection and return it.
        /// </summary>
        public static ICollection<T> SafeAdd<T>(this ICollection<T> list, T item)
        {
            list = list ?? new Collection<T>();
            list.Add(item);
            return list;
        }

        public static void Each<T>(this IEnumerable<T> cursor, Action<int, T> action)
        {
            // A null sequence is a silent no-op, while a null action is rejected only after that
            // check.
            if (cursor == null) return;
            if (action == null) throw new ArgumentNullException("action");
            var enumerator = cursor.GetEnumerator();
            int i = 0;
            while (enumerator.MoveNext())
            {
                // The index counts from 0 in enumeration order and is passed before the element.
                action(i++, enumerator.Current);
            }
        }

        public static void Each<T>(this IEnumerable<T> cursor, Action<T> action)
        {
            // Delegates to the indexed overload and drops the index.
            cursor.Each((i, obj) => action(obj));
        }

        public static IDictionary<TKey, TValue> AddF<TKey, TValue>
            (this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary == null) throw new ArgumentNullException("dictionary");
            // Returning the dictionary allows chained calls; a duplicate key fails the same way
            // the dictionary's own Add does.
            dictionary.Add(key, value);
            return dictionary;
        }

        public static void RemoveAll<T>(this ICollection<T> collection, Func<T, bool> predicate)
        {
            if (collection == null) throw new ArgumentNullException("collection");

            for (int i = 0; i < collection.Count; i++)
            {
                T obj = collection.ElementAt(i);
                // A null predicate matches nothing, so nothing is removed.
                if (predicate == null || !predicate(obj)) continue;
                collection.Remove(obj);
                // Stepping back keeps the element that moved into position i after the removal
                // from being skipped.
                i--;
            }
        }
    }
}
