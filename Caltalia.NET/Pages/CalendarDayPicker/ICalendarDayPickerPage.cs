/*
 * Holds the shown date and a callback that takes a chosen date.
 */
using System;

namespace Caltalia.NET.Pages.CalendarDayPicker
{
    public interface ICalendarDayPickerPage
    {
        DateTime Date { get; set; }
        Action<DateTime> DateSelected { get; set; }
    }
}
