using System;
using System.Globalization;

namespace noob_base_sharp
{
    /// <summary>
    /// Moments in the past, in the form SQLite's current_timestamp writes (UTC, yyyy-MM-dd HH:mm:ss).
    /// </summary>
    public class dates
    {
        private const string format = "yyyy-MM-dd HH:mm:ss";

        public string get_month_ago()
        {
            return DateTime.UtcNow.AddMonths(-1).ToString(format, CultureInfo.InvariantCulture);
        }

        public string get_year_ago()
        {
            return DateTime.UtcNow.AddYears(-1).ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
