/*
 * Turns a date into a short, friendly label using the current culture. Dates within a day of the
 * local clock become Today, Yesterday or Tomorrow. Any other date uses the long date pattern, with
 * a weekday added and the year dropped in the current year.
 */
using System;
using System.Linq;
using Caltalia.NET.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Caltalia.NET.Helpers
{
    public class AppHelper : IAppHelper
    {
        public DateTime DateTimeNow => DateTime.Now;

        public System.Globalization.DateTimeFormatInfo CurrentCultureDateTimeFormatInfo =>
            System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
        
        public string DateTimeFriendly(DateTime date)
        {
            return DateTimeFriendly(date, CurrentCultureDateTimeFormatInfo.LongDatePattern);
        }
        public string DateTimeFriendly(DateTime date, string longDatePattern)
        {
            var day = date.Date;
            if (day == DateTimeNow.Date)
                return "Today".T();
            if (day == DateTimeNow.Date.AddDays(-1))
                return "Yesterday".T();
            if (day == DateTimeNow.Date.AddDays(1))
                return "Tomorrow".T();
            var pattern = longDatePattern;
            // Adds the weekday when the pattern has none. For example, "MMMM d, yyyy" becomes
            // "dddd, MMMM d, yyyy", and within the current year the year is then stripped to give
            // "dddd, MMMM d".
            if (!pattern.Contains("dddd") && !pattern.Contains("ddd"))
                pattern = $"dddd, {pattern}";
            if (day.Year == DateTimeNow.Year)
            {
                pattern = pattern.Replace(", yyyy", "");
                pattern = pattern.Replace(" yyyy", "");
            }
            return day.ToString(pattern);
        }
    }
}
