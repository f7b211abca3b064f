using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// Small helpers used all over the game: debug keys, time texts, float comparison, default checks and hashing.
    /// The methods taking <c>this</c> are also usable as extension methods.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// True in the frame a debug/cheat key goes down. Debug keys only work in development builds.
        /// </summary>
        public static bool GetDebugKeyDown(string key)
        {
            return Debug.isDebugBuild && Input.GetKeyDown(key);
        }

        /// <inheritdoc cref="GetDebugKeyDown(string)"/>
        public static bool GetDebugKeyDown(KeyCode key)
        {
            return Debug.isDebugBuild && Input.GetKeyDown(key);
        }

        /// <summary>
        /// A short text for a remaining time: "1d 4h", "3h 05m", "12m 09s" or "45s".
        /// </summary>
        public static string GetPrettyTime(this TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }

            if (time.Days > 0)
            {
                return $"{time.Days}d {time.Hours}h";
            }

            if (time.Hours > 0)
            {
                return $"{time.Hours}h {time.Minutes:00}m";
            }

            if (time.Minutes > 0)
            {
                return $"{time.Minutes}m {time.Seconds:00}s";
            }

            return $"{time.Seconds}s";
        }

        /// <summary>
        /// The duration of <paramref name="seconds"/> starting at <paramref name="now"/>, as a pretty time text.
        /// </summary>
        public static string DisplayTime(int seconds, DateTime now)
        {
            return GetPrettyTime(now.AddSeconds(seconds) - now);
        }

        /// <summary>True when <paramref name="a"/> and <paramref name="b"/> differ by less than <paramref name="epsilon"/>.</summary>
        public static bool TestFloatEquals(float a, float b, float epsilon)
        {
            return Math.Abs(a - b) < epsilon;
        }

        /// <summary>True when <paramref name="value"/> equals the default value of its type.</summary>
        public static bool IsDefault<T>(this T value)
        {
            return EqualityComparer<T>.Default.Equals(value, default(T));
        }

        /// <summary>The MD5 hash of the UTF-8 text, as upper-case hex.</summary>
        public static string CreateMD5(this string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                var sb = new StringBuilder(hashBytes.Length * 2);
                foreach (byte b in hashBytes)
                {
                    sb.Append(b.ToString("X2"));
                }

                return sb.ToString();
            }
        }

        /// <summary>True when the game object has been destroyed (or is missing).</summary>
        public static bool IsDestroyed(this GameObject gameObject)
        {
            return gameObject == null;
        }
    }
}
