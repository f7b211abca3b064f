/*
 * Caches float-to-string conversions in static, ever-growing dictionaries, so repeated values
 * reuse one string. Get keys entries by the decimal count and by the value scaled and floored to
 * an integer. GetWithPrefixSuffix builds on Get's result and caches prefix + number + suffix,
 * nested by number, prefix and suffix. Neither method locks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    public static class FloatStringCache
    {
        private static Dictionary<int, Dictionary<int, string>> _cache;
        private static Dictionary<string, Dictionary<string, Dictionary<string, string>>> _prefixSuffixCache;

        public static string Get(float value, int decimals = 0, char decimalPoint = '.')
        {
            if (_cache == null)
            {
                _cache = new Dictionary<int, Dictionary<int, string>>();
            }

            if (!_cache.ContainsKey(decimals))
            {
                _cache[decimals] = new Dictionary<int, string>();
            }

            float decimalFactor = Mathf.Pow(10, decimals);
            // Flooring truncates rather than rounds. For example, 3.456 with 2 decimals scales by
            // 100 to key 345, which gives "3.45"; -1.234 with 1 decimal floors to key -13, which
            // gives "-1.3".
            int key = Mathf.FloorToInt(value * decimalFactor);

            if (_cache[decimals].ContainsKey(key))
            {
                return _cache[decimals][key];
            }

            string formatString = string.Format("F{0}", decimals);
            string result = (key / decimalFactor).ToString(formatString);
            // Turns a culture's comma separator into decimalPoint. The cache key ignores
            // decimalPoint, so later calls get whichever separator the first call for that key
            // used.
            result = result.Replace(',', decimalPoint);

            _cache[decimals][key] = result;

            return result;
        }

        public static string GetWithPrefixSuffix(float value, int decimals, string prefix, string suffix = "", char decimalPoint = '.')
        {
            string floatStr = Get(value, decimals, decimalPoint);

            if (_prefixSuffixCache == null)
            {
                _prefixSuffixCache = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
            }

            if (!_prefixSuffixCache.ContainsKey(floatStr))
            {
                _prefixSuffixCache[floatStr] = new Dictionary<string, Dictionary<string, string>>();
            }

            if (!_prefixSuffixCache[floatStr].ContainsKey(prefix))
            {
                _prefixSuffixCache[floatStr][prefix] = new Dictionary<string, string>();
            }

            if (!_prefixSuffixCache[floatStr][prefix].ContainsKey(suffix))
            {
                _prefixSuffixCache[floatStr][prefix][suffix] = prefix + floatStr + suffix;
            }

            return _prefixSuffixCache[floatStr][prefix][suffix];
        }
    }
}
