/*
 * Stores timetable events as ClassInstance rows, with their attendees kept in a separate table
 * keyed by EventGuid. Fetching a day loads the events that lie wholly inside that day and then
 * fills each event's attendees. Range deletion removes event rows by Guid. Attendees are cleared
 * or saved separately through DeleteAttendeesAsync and SaveAttendeeAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class TimetableRepository : BaseRepository<ClassInstance>, ITimetableRepository
    {
        public TimetableRepository(ILocalDatabase database) : base(database)
        {
            // The Attendee table is created synchronously so attendee queries work as soon as the
            // repository exists.
            _database.CreateTableAsync<Attendee>().Wait();
        }

        public async Task<ClassInstance[]> FetchAsync(DateTime date)
        {
            var end = date.AddDays(1);
            // For a date at midnight, end is the next midnight: an event from 09:00 to 10:00 is
            // included, while one ending exactly at the next midnight is not, because End must be
            // strictly earlier.
            var events = await WhereAsync(c => c.Start >= date && c.End < end);
            foreach (var item in events)
            {
                item.Attendees = await _database.WhereAsync<Attendee>(a => a.EventGuid == item.Guid);
            }
            
            return events;
        }

        public async Task DeleteAsync(DateTime start, DateTime end)
        {
            // Both bounds are inclusive here, unlike FetchAsync, and only events lying wholly
            // inside the range match.
            var events = await WhereAsync(c => c.Start >= start && c.End <= end);
            foreach (var ev in events)
            {
                // Each event is deleted through the base by its Guid, and its attendee rows are
                // left unchanged.
                await DeleteAsync(ev.Guid);
            }
        }

        public async Task DeleteAttendeesAsync(string eventGuid)
        {
            await _database.DeleteAsync<Attendee>(a => a.EventGuid == eventGuid);
        }

        public Task SaveAttendeeAsync(Attendee attendee)
        {
            return _database.InsertOrReplaceAsync(attendee);
        }

        Task<int> ITimetableRepository.CountAsync()
        {
            return CountAsync();
        }
    }
}
