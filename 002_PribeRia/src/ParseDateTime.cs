using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PribeRia
{
    public static class ParseDateTime
    {
        private static readonly Dictionary<string, string> ZoneOffsets = new Dictionary<string, string>
        {
            { "UTC", "+00:00" }, { "GMT", "+00:00" }, { "WET", "+00:00" }, { "WEST", "+01:00" },
            { "BST", "+01:00" }, { "CET", "+01:00" }, { "CEST", "+02:00" }, { "EET", "+02:00" },
            { "EEST", "+03:00" }, { "MSK", "+03:00" }, { "EST", "-05:00" }, { "EDT", "-04:00" },
            { "CST", "-06:00" }, { "CDT", "-05:00" }, { "MST", "-07:00" }, { "MDT", "-06:00" },
            { "PST", "-08:00" }, { "PDT", "-07:00" }
        };

        /// <summary>
        /// Turns a trailing zone name, as in '2014-01-01 00:00:00 EET', into a numeric offset
        /// ('2014-01-01 00:00:00 +02:00'). A value without a known zone name comes back as it was.
        /// </summary>
        public static string TimeZoneToOffset(string value)
        {
            if (value == null) return null;
            Match match = Regex.Match(value, @"^(.*\S)\s+([A-Za-z]{3,4})$");
            string offset;
            if (match.Success && ZoneOffsets.TryGetValue(match.Groups[2].Value.ToUpperInvariant(), out offset))
            {
                return match.Groups[1].Value + " " + offset;
            }
            return value;
        }
    }
}
