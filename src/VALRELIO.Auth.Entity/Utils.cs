/*
 * Converts constant text by AuthConstantType: num parses to a long, e.g. "42" gives 42L, datetime
 * parses to a DateTime, and other types stay strings.
 */
using System;

namespace VALRELIO.Auth.Entity
{
    public static class Utils
    {
        public static object Convert(this string obj, AuthConstantType constantType)
        {
            // Null or empty input returns an empty string even for num and datetime; unparsable
            // text throws from Parse.
            if (string.IsNullOrEmpty(obj))
                return "";
            if (constantType == AuthConstantType.num)
                return Int64.Parse(obj);
            if (constantType == AuthConstantType.datetime)
                return DateTime.Parse(obj);
            return obj;
        }
    }
}
