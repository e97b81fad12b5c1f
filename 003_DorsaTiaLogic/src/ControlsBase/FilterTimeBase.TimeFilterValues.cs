/*
 * Turns a signed position, such as a slider value, into one of fifteen time windows and its text.
 * The enum runs from -7 to 7 with All at 0. Both display lists hold their texts in the same order,
 * so a window's text sits at index enum value + MinMax. The constructor checks that DisplayValues
 * has as many entries as the enum has members.
 */
using System;
using System.Collections.Generic;
using DorsaTia.Logic.Exceptions;

namespace DorsaTia.Logic.ControlsBase
{
    public partial class FilterTimeBase
    {
        public enum TimeFilterValues
        {
            NotOlderThan15Minutes = -7,
            NotOlderThanHour = -6,
            NotOlderThan4Hours = -5,
            NotOlderThanDay = -4,
            NotOlderThanWeek = -3,
            NotOlderThanMonth = -2,
            NotOlderThanYear = -1,
            All = 0,
            OlderThan15Minutes = 1,
            OlderThanHour = 2,
            OlderThan4Hours = 3,
            OlderThanDay = 4,
            OlderThanWeek = 5,
            OlderThanMonth = 6,
            OlderThanYear = 7
        }

        /// <summary>
        /// Ordered from the most recent window to the oldest, because each text's index is its enum
        /// value plus MinMax; All must stay in the middle at index 7.
        /// </summary>
        public static readonly List<string> DisplayValues = new List<string>
        {
            "Not older than 15 minutes",  // 0
            "not Older than Hour",
            "not Older than 4 Hours",
            "not Older than Day",
            "not Older than Week",
            "not Older than Month",
            "not Older than Year",           // 6
            "All",                      
            "Older than 15 minutes",   // 8         
            "Older than Hour",
            "Older than 4 Hours",
            "Older than Day",
            "Older than Week",                // 12
            "Older than Month",
            "Older than Year",
        };

        public static readonly List<string> DisplayValuesShort = new List<string>
        {
            "≤ 15 min ago",  // 0
            "≤ 1 hour ago",
            "≤ 4 hours ago",
            "≤ 1 day ago",
            "≤ 1 week ago",
            "≤ 1 month ago",
            "≤ 1 year ago",           
            "All",                      
            "> 15 mins ago",   // 8         
            "> 1 hour ago",
            "> 4 hours ago",
            "> 1 day ago",
            "> 1 week ago",
            "> 1 month ago",
            "> 1 year ago",
        };

        /// <summary>
        /// 15 entries / 2 = 7 by integer division. This is both the offset from enum value to list
        /// index and the bound that GetCurrentValue clamps to.
        /// </summary>
        public static readonly int MinMax = DisplayValues.Count / 2;

        public static readonly int DisplayValuesEnumCount = Enum.GetValues(typeof(TimeFilterValues)).Length;


        public FilterTimeBase()
        {
            if (DisplayValues.Count != DisplayValuesEnumCount)
                throw new DorsaTiaException(
                    "An Enum to Display mismatch in TimeFilter. Please count the enums and Display values and ensure that Display.Values are inlcuded between min and max values.");
        }

        public static string EnumToString(TimeFilterValues timeFilterValue, bool shortFormat = false)
        {
            // Example: OlderThanDay is 4, so 4 + 7 = 11, the index of "Older than Day".
            var display = (int)timeFilterValue + MinMax;

            if (!shortFormat)
                return DisplayValues[display];

           return DisplayValuesShort[display];
        }

        public TimeFilterValues GetCurrentValue(double value)
        {
            // Clamps to -7..7, and the cast then truncates toward zero. So 2.6 gives OlderThanHour
            // (2), -0.9 gives All and 10 gives OlderThanYear.
            value = Math.Max(value, -MinMax);
            value = Math.Min(value, MinMax);

            return (TimeFilterValues) value;
        }

        public string GetCurrentDisplayValue(double value)
        {
            var currentValue = GetCurrentValue(value);
            return EnumToString(currentValue);
        }
    }
}
