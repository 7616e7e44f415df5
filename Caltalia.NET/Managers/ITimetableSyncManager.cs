/*
 * Syncs the timetable as a whole or for a start-to-end date range.
 */
using System;
using System.Threading.Tasks;

namespace Caltalia.NET.Managers
{
    public interface ITimetableSyncManager
    {
        Task Sync();
        Task SyncDates(DateTime start, DateTime end);
    }

}
