/*
 * Extension methods over sequences: JSON conversion through JsonHelper, plain and indexed ForEach,
 * and two map-reduce helpers. Both map-reduce helpers turn each input into key/value pairs, group
 * the values by key, then call reduce once per key and return a dictionary of results.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using WorkStation.Frameworks.Core.Json;

namespace WorkStation.Frameworks.Core.Extensions
{
	public static class IEnumerableExtensions
	{
		public static string ToJson(this IEnumerable value)
		{
			return JsonHelper.ToJson(value);
		}

		public static void ForEach<TItem>(this IEnumerable<TItem> value, Action<TItem> action)
		{
			foreach (TItem item in value) action(item);
		}

		/// <summary>
		/// The index starts at zero and follows enumeration order.
		/// </summary>
		public static void ForEach<TItem>(this IEnumerable<TItem> value, Action<TItem, Int32> action)
		{
			Int32 index = 0;
			foreach (TItem item in value)
			{
				action(item, index);
				index++;
			}
		}

		public static Dictionary<TKey, TResult> ParallelMapReduce<TInput, TKey, TValue, TResult>(this IEnumerable<TInput> list,
			Func<TInput, IEnumerable<KeyValuePair<TKey, TValue>>> map, Func<TKey, IEnumerable<TValue>, TResult> reduce)
		{
			ConcurrentDictionary<TKey, List<TValue>> mapResult = new ConcurrentDictionary<TKey, List<TValue>>();
			Parallel.ForEach(list, (item) => Parallel.ForEach(map(item), (res) =>
			{
				List<TValue> values = mapResult.GetOrAdd(res.Key, (key) => new List<TValue>());
				// List is not thread-safe, so each key's list is locked while adding; value order
				// within a list is not defined.
				lock (values) values.Add(res.Value);
			}));

			Dictionary<TKey, TResult> output = new Dictionary<TKey, TResult>();
			Parallel.ForEach(mapResult, item =>
			{
				TResult result = reduce(item.Key, item.Value);
				// Keys come from mapResult, so Add never sees a duplicate.
				lock (output) output.Add(item.Key, result);
			});
			return output;
		}

		public static Dictionary<TKey, TResult> MapReduce<TInput, TKey, TValue, TResult>(this IEnumerable<TInput> list, Func<TInput, IEnumerable<KeyValuePair<TKey, TValue>>> map, Func<TKey, IEnumerable<TValue>, TResult> reduce)
		{
			Dictionary<TKey, List<TValue>> mapResult = new Dictionary<TKey, List<TValue>>();
			// Mapping inputs "a b" and "b" to (word, 1) groups to a:[1], b:[1,1]; a summing reduce
			// gives a:1, b:2.
			list.ForEach(item => map(item).ForEach(res =>
			{
				List<TValue> values = null;
				if (!mapResult.TryGetValue(res.Key, out values))
				{
					values = new List<TValue>();
					mapResult.Add(res.Key, values);
				}
				values.Add(res.Value);
			}));

			Dictionary<TKey, TResult> output = new Dictionary<TKey, TResult>();
			// Empty input yields an empty dictionary.
			mapResult.ForEach(item => output.Add(item.Key, reduce(item.Key, item.Value)));
			return output;
		}
	}
}
