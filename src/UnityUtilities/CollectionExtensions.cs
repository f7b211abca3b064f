using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityUtilities
{
    public static class CollectionExtensions
    {
        // Picks one element with a chance proportional to its weight.
        public static T RandomElementByWeight<T>(this IEnumerable<T> sequence, Func<T, float> weightSelector)
        {
            var items = sequence.ToList();
            float totalWeight = items.Sum(weightSelector);
            if (totalWeight <= 0f)
                return default;
            float point = UnityEngine.Random.Range(0f, totalWeight);
            foreach (var item in items)
            {
                float weight = weightSelector(item);
                if (point < weight)
                    return item;
                point -= weight;
            }
            return items.LastOrDefault();
        }

        // Adds a key/value pair (as built by a serializer) to a dictionary.
        public static void Add<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, KeyValuePair<TKey, TValue> pair)
        {
            dictionary.Add(pair.Key, pair.Value);
        }

        // Fisher-Yates shuffle in place.
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
