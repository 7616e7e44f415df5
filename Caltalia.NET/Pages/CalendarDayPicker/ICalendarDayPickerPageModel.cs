/*
 * Tracks the selected date and visible month, exposes the first visible date and week count, and
 * offers Next, Previous and a Refresh callback.
 */
using System;

namespace Caltalia.NET.Pages.CalendarDayPicker
{
    public interface ICalendarDayPickerPageModel
    {
        DateTime SelectedDate { get; set; }
        DateTime VisibleMonth { get; set; }
        DateTime FirstVisibleDate { get; }
        int VisibleWeeks { get; }
        Action Refresh { get; set; }

        void Next();
        void Previous();
    }
}
