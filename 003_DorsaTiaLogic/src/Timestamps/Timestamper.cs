/*
 * Formats the current local time with a caller's pattern and checks whether a string matches a
 * pattern exactly, both using the current culture.
 */
using System;
using System.Globalization;
using DorsaTia.AppBase;

namespace DorsaTia.Logic.Timestamps
{
    public static class Timestamper 
    {
        public static string CreateTimeStamp(string timeStampFormat)
        {
            if (string.IsNullOrEmpty(timeStampFormat)) throw new ArgumentException(Resources.TimestampsFormatEmpty); 

            return DateTime.Now.ToString(timeStampFormat, CultureInfo.CurrentCulture);
        }

        public static bool IsTimestampOfGivenTimestampPattern(string timestamp, string timestampPattern)
        {
            DateTime dateTime;
            // Exact parsing with DateTimeStyles.None rejects leading or trailing whitespace and
            // any text that does not match the pattern; a mismatch returns false instead of
            // throwing.
            var isTimestampOfGivenTimestampPattern = DateTime.TryParseExact(
                timestamp, 
                timestampPattern, 
                CultureInfo.CurrentCulture, 
                DateTimeStyles.None,
                out dateTime);

            return isTimestampOfGivenTimestampPattern;
        }
    }
}
