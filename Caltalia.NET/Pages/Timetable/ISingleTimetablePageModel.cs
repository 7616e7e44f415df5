/*
 * Describes one date's timetable page: a title, the date, its classes, and the tasks due or set
 * that day.
 */
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.ViewModels.Timetable;
using System;
using System.Collections.Generic;

namespace Caltalia.NET.Pages.Timetable
{
    public interface ISingleTimetablePageModel
    {
        string Title { get; }
        DateTime Date { get; set; }
        List<ClassModel> Timetable { get; }
        List<TaskModel> DueToday { get; }

        List<TaskModel> SetToday { get; }
    }
}
