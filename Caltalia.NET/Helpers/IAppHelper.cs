/*
 * Exposes the current time, the current culture's date format and a friendly text form of a date.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Caltalia.NET.Helpers
{
    public interface IAppHelper
    {
        DateTime DateTimeNow { get; }
        DateTimeFormatInfo CurrentCultureDateTimeFormatInfo { get; }

        string DateTimeFriendly(DateTime date);
    }

}
