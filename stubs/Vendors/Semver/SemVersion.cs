// Stand-in for the Semver package's SemVersion (2.x API: Parse(string, bool strict) and comparison operators),
// because the served Semver 3.0.0 no longer has Parse(string, bool) nor the operators the game calls.
// Precedence follows semver.org 2.0.0: a prerelease is lower than its release, numeric identifiers compare numerically.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Semver
{
    public sealed class SemVersion : IComparable<SemVersion>, IComparable, IEquatable<SemVersion>
    {
        static readonly Regex StrictPattern = new Regex(
            @"^(?<major>\d+)\.(?<minor>\d+)\.(?<patch>\d+)(?:-(?<pre>[0-9A-Za-z\-\.]+))?(?:\+(?<build>[0-9A-Za-z\-\.]+))?$",
            RegexOptions.CultureInvariant);

        static readonly Regex LoosePattern = new Regex(
            @"^\s*v?(?<major>\d+)(?:\.(?<minor>\d+))?(?:\.(?<patch>\d+))?(?:-(?<pre>[0-9A-Za-z\-\.]+))?(?:\+(?<build>[0-9A-Za-z\-\.]+))?\s*$",
            RegexOptions.CultureInvariant);

        public SemVersion(int major, int minor = 0, int patch = 0, string prerelease = "", string build = "")
        {
            Major = major;
            Minor = minor;
            Patch = patch;
            Prerelease = prerelease ?? string.Empty;
            Build = build ?? string.Empty;
        }

        public int Major { get; }
        public int Minor { get; }
        public int Patch { get; }
        public string Prerelease { get; }
        public string Build { get; }

        /// <summary>Parses a version; not strict, minor and patch may be left out (as "1.2").</summary>
        public static SemVersion Parse(string version, bool strict = false)
        {
            if (version == null)
            {
                throw new ArgumentNullException(nameof(version));
            }

            Match match = (strict ? StrictPattern : LoosePattern).Match(version);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid version '" + version + "'.", nameof(version));
            }

            int major = ParseNumber(match.Groups["major"].Value);
            int minor = match.Groups["minor"].Success ? ParseNumber(match.Groups["minor"].Value) : 0;
            int patch = match.Groups["patch"].Success ? ParseNumber(match.Groups["patch"].Value) : 0;
            string prerelease = match.Groups["pre"].Value;
            string build = match.Groups["build"].Value;
            if (strict && (HasEmptyIdentifier(prerelease) || HasEmptyIdentifier(build)))
            {
                throw new ArgumentException("Invalid version '" + version + "'.", nameof(version));
            }

            return new SemVersion(major, minor, patch, prerelease, build);
        }

        static int ParseNumber(string digits)
        {
            return int.Parse(digits, NumberStyles.None, CultureInfo.InvariantCulture);
        }

        static bool HasEmptyIdentifier(string identifiers)
        {
            return identifiers.Length > 0 && identifiers.Split('.').Any(string.IsNullOrEmpty);
        }

        /// <summary>Precedence order; the build metadata does not take part.</summary>
        public int CompareTo(SemVersion other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }

            int result = Major.CompareTo(other.Major);
            if (result != 0) return result;
            result = Minor.CompareTo(other.Minor);
            if (result != 0) return result;
            result = Patch.CompareTo(other.Patch);
            if (result != 0) return result;
            return ComparePrerelease(Prerelease, other.Prerelease);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as SemVersion);
        }

        static int ComparePrerelease(string a, string b)
        {
            if (a == b) return 0;
            if (a.Length == 0) return 1; // a release is higher than any prerelease
            if (b.Length == 0) return -1;

            string[] left = a.Split('.');
            string[] right = b.Split('.');
            for (int i = 0; i < Math.Min(left.Length, right.Length); i++)
            {
                bool leftNumeric = IsNumeric(left[i]);
                bool rightNumeric = IsNumeric(right[i]);
                int result;
                if (leftNumeric && rightNumeric)
                {
                    string l = left[i].TrimStart('0');
                    string r = right[i].TrimStart('0');
                    result = l.Length != r.Length ? l.Length.CompareTo(r.Length) : string.CompareOrdinal(l, r);
                }
                else if (leftNumeric != rightNumeric)
                {
                    result = leftNumeric ? -1 : 1; // numeric identifiers are lower than alphanumeric ones
                }
                else
                {
                    result = string.CompareOrdinal(left[i], right[i]);
                }

                if (result != 0) return Math.Sign(result);
            }

            return left.Length.CompareTo(right.Length);
        }

        static bool IsNumeric(string identifier)
        {
            return identifier.Length > 0 && identifier.All(c => c >= '0' && c <= '9');
        }

        public bool Equals(SemVersion other)
        {
            return !ReferenceEquals(other, null) && Major == other.Major && Minor == other.Minor && Patch == other.Patch &&
                   Prerelease == other.Prerelease && Build == other.Build;
        }

        public override bool Equals(object obj) => Equals(obj as SemVersion);

        public override int GetHashCode() => HashCode.Combine(Major, Minor, Patch, Prerelease, Build);

        public override string ToString()
        {
            string version = Major + "." + Minor + "." + Patch;
            if (Prerelease.Length > 0) version += "-" + Prerelease;
            if (Build.Length > 0) version += "+" + Build;
            return version;
        }

        public static int Compare(SemVersion a, SemVersion b)
        {
            if (ReferenceEquals(a, b)) return 0;
            if (ReferenceEquals(a, null)) return -1;
            return a.CompareTo(b);
        }

        public static bool operator ==(SemVersion a, SemVersion b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(SemVersion a, SemVersion b) => !(a == b);
        public static bool operator >=(SemVersion a, SemVersion b) => Compare(a, b) >= 0;
        public static bool operator <=(SemVersion a, SemVersion b) => Compare(a, b) <= 0;
    }
}
