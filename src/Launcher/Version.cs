/*
 * Parses and compares three-part numeric versions of the form major.minor.patch. Ordering goes
 * through CompareTo and the relational operators, and equality through Equals and ==, all of which
 * look only at the three integer fields.
 */
using System;

namespace PCLauncher.Launcher
{
    public class Version : IComparable<Version>
    {
        private readonly int _major;
        private readonly int _minor;
        private readonly int _patch;

        /// <summary>
        /// The lowest version that parses, 0.0.0.
        /// </summary>
        public static readonly Version Empty = new Version("0.0.0");

        public Version(string version)
        {
            try
            {
                string[] values = version.Split('.');
                // Convert.ToInt32 accepts surrounding whitespace, so the trailing newline written
                // by SaveVersionToFile still parses.
                _major = Convert.ToInt32(values[0]);
                _minor = Convert.ToInt32(values[1]);
                _patch = Convert.ToInt32(values[2]);
            }
            catch (Exception)
            {
                throw new ArgumentException($"Failed to parse version {version}", nameof(version));
            }
        }

        /// <summary>
        /// Orders by major, then minor, then patch, and ranks any version above null.
        /// </summary>
        public int CompareTo(Version? other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;

            var majorComparison = _major.CompareTo(other._major);
            if (majorComparison != 0) return majorComparison;

            var minorComparison = _minor.CompareTo(other._minor);
            return minorComparison == 0 ? _patch.CompareTo(other._patch) : minorComparison;
        }

        private bool Equals(Version other)
        {
            // Delegates to operator ==, which compares the three fields.
            return this == other;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == this.GetType() && Equals((Version)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_major, _minor, _patch);
        }

        public override string ToString()
        {
            return $"{_major}.{_minor}.{_patch}";
        }

        /// <summary>
        /// Compares numerically field by field, so 1.10.0 &gt; 1.9.5 because minor 10 beats 9
        /// before patch is looked at.
        /// </summary>
        public static bool operator >(Version a, Version b)
        {
            if (a._major > b._major)
                return true;

            if (a._major < b._major)
                return false;

            if (a._minor > b._minor)
                return true;

            if (a._minor < b._minor)
                return false;

            return a._patch > b._patch;
        }

        public static bool operator <(Version a, Version b)
        {
            // 1.2.3 < 1.2.4 holds because 1.2.3 > 1.2.4 is false and the two differ in patch.
            return !(a > b) && !(a == b);
        }

        public static bool operator ==(Version a, Version b)
        {
            // Two nulls count as equal, and a single null compares unequal.
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a._major == b._major && a._minor == b._minor && a._patch == b._patch;
        }

        public static bool operator !=(Version a, Version b)
        {
            return !(a == b);
        }
    }
}
