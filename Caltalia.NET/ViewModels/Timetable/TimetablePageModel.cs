using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caltalia.Core.Helpers;
using Caltalia.NET.Helpers;
using Caltalia.NET.Pages.CalendarDayPicker;
using Caltalia.NET.Pages.Timetable;
using Caltalia.XF.ViewModels;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Timetable
{
    /// <summary>
    /// Drives the planner's swipeable days: Days holds one model per day around the day shown, and
    /// more days are added whenever the shown day reaches either end.
    /// </summary>
    public class TimetablePageModel : BasePageModel, ITimetablePageModel
    {
        /// <summary>
        /// How many days are kept on each side of a day that is jumped to.
        /// </summary>
        private const int _daysAround = 7;

        private IContainerHelper _containerHelper;
        private IAppHelper _appHelper;
        private ISingleTimetablePageModel _currentDay;
        private bool _updatingDays;

        public ObservableCollection<ISingleTimetablePageModel> Days { get; } = new ObservableCollection<ISingleTimetablePageModel>();

        /// <summary>
        /// Set by the carousel as the user swipes. What the carousel sets while Days is being
        /// changed here is ignored, and the day shown is raised again once the change is done.
        /// </summary>
        public ISingleTimetablePageModel CurrentDay
        {
            get { return _currentDay; }
            set
            {
                if (value == null || value == _currentDay || _updatingDays)
                    return;
                _currentDay = value;
                DayChanged();
            }
        }

        public DateTime Date => _currentDay?.Date ?? _appHelper.DateTimeNow.Date;
        public string Title => _appHelper.DateTimeFriendly(Date);
        public List<ClassModel> Timetable => _currentDay?.Timetable ?? new List<ClassModel>();
        public Action TimetableChanged { get; set; }
        public ICommand CalendarCommand { get; }

        public TimetablePageModel(IContainerHelper containerHelper, IAppHelper appHelper)
        {
            _containerHelper = containerHelper;
            _appHelper = appHelper;
            CalendarCommand = new Command(async () => await DisplayCalendarAsync());
        }

        public void GotoToday()
        {
            GotoDate(_appHelper.DateTimeNow.Date);
        }

        public void PreviousDay()
        {
            GotoDate(Date.AddDays(-1));
        }

        public void NextDay()
        {
            GotoDate(Date.AddDays(1));
        }

        /// <summary>
        /// A day already in Days is shown as it is; any other day replaces Days with the days
        /// around it.
        /// </summary>
        private void GotoDate(DateTime date)
        {
            var day = Days.FirstOrDefault(d => d.Date == date);
            if (day == null)
            {
                _updatingDays = true;
                Days.Clear();
                for (var i = -_daysAround; i <= _daysAround; i++)
                    Days.Add(NewDay(date.AddDays(i)));
                _updatingDays = false;
                day = Days[_daysAround];
            }
            CurrentDay = day;
        }

        private void DayChanged()
        {
            // A day at either end gets a neighbour, so there is always a day to swipe to.
            _updatingDays = true;
            if (Days.IndexOf(_currentDay) == 0)
                Days.Insert(0, NewDay(_currentDay.Date.AddDays(-1)));
            if (Days.IndexOf(_currentDay) == Days.Count - 1)
                Days.Add(NewDay(_currentDay.Date.AddDays(1)));
            _updatingDays = false;

            DoPropertyChanged(nameof(CurrentDay));
            DoPropertyChanged(nameof(Date));
            DoPropertyChanged(nameof(Title));
            DoPropertyChanged(nameof(Timetable));
            TimetableChanged?.Invoke();
        }

        private ISingleTimetablePageModel NewDay(DateTime date)
        {
            var day = _containerHelper.Resolve<ISingleTimetablePageModel>();
            day.Date = date;
            return day;
        }

        private async Task DisplayCalendarAsync()
        {
            var page = _containerHelper.Resolve<ICalendarDayPickerPage>();
            page.Date = Date;
            page.DateSelected = GotoDate;
            await Navigation.PushAsync((Page)page);
        }
    }
}
