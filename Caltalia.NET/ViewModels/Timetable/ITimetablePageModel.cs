/*
 * Extends IBasePageModel with a dated timetable: a Date, a Title and a list of ClassModel entries,
 * the day-stepping methods GotoToday, PreviousDay and NextDay, and a settable TimetableChanged
 * Action. A Days collection of per-day models and a settable CurrentDay sit alongside.
 */
using Caltalia.XF.ViewModels;
using Caltalia.NET.Pages.Timetable;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Caltalia.NET.ViewModels.Timetable
{
    public interface ITimetablePageModel : IBasePageModel
    {
        string Title { get; }
        DateTime Date { get; }
        List<ClassModel> Timetable { get; }
        Action TimetableChanged { get; set; }

        void GotoToday();
        void PreviousDay();
        void NextDay();

        ICommand CalendarCommand { get; }
        ObservableCollection<ISingleTimetablePageModel> Days { get; }
        ISingleTimetablePageModel CurrentDay { get; set; }
    }
}
