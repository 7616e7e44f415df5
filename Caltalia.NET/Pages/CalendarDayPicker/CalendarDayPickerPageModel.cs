/*
 * Holds the state behind the day picker: the selected date and the month on show. From the month
 * it derives the first date on screen and the number of week rows. Setting SelectedDate moves
 * VisibleMonth to that month. Each VisibleMonth change raises notifications for the derived values
 * and calls Refresh so the page can rebuild.
 */
using Caltalia.Core.ViewModels;
using System;
using System.Globalization;

namespace Caltalia.NET.Pages.CalendarDayPicker
{
    public class CalendarDayPickerPageModel : BaseViewModel, ICalendarDayPickerPageModel
    {
        DateTime _selectedDate;
        public DateTime _visibleMonth;

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                DoPropertyChanged(ref _selectedDate, value);
                VisibleMonth = value;
            }
        }

        public DateTime VisibleMonth
        {
            get { return _visibleMonth; }
            set
            {
                // Normalized to the 1st so that Next and Previous step whole months from day 1.
                DoPropertyChanged(ref _visibleMonth, new DateTime(value.Year, value.Month, 1));
                DoPropertyChanged("FirstVisibleDate");
                DoPropertyChanged("VisibleWeeks");
                Refresh?.Invoke();
            }
        }

        public DateTime FirstVisibleDate => GetFirstVisibleDate();
        public int VisibleWeeks => GetWeekCount();
        public Action Refresh { get; set; }

        private int GetWeekCount()
        {
            // FirstVisibleDate is at most six days before the 1st, so one week on is always inside
            // the month. E.g. a 30-day month whose 1st starts the week has rows starting on the
            // 1st, 8th, 15th, 22nd and 29th, giving 5.
            DateTime weekDate = FirstVisibleDate.AddDays(7);
            int weeks = 1;
            while (weekDate.Month == VisibleMonth.Month)
            {
                weekDate = weekDate.AddDays(7);
                weeks++;
            }
            return weeks;
        }

        private DateTime GetFirstVisibleDate()
        {
            // Year 1 includes the unset default. Stepping back from 1 January of year 1 would go
            // below DateTime.MinValue, which throws.
            if (VisibleMonth.Year == 1) return DateTime.MinValue;
            // The loop below steps back at most six days to the culture's first day of the week.
            DateTime date = new DateTime(VisibleMonth.Year, VisibleMonth.Month, 1);
            while (date.DayOfWeek != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek) date = date.AddDays(-1);
            return date;
        }

        public void Next()
        {
            VisibleMonth = VisibleMonth.AddMonths(1);
        }

        public void Previous()
        {
            VisibleMonth = VisibleMonth.AddMonths(-1);
        }
    }
}
