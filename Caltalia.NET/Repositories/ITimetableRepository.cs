/*
 * Stores class instances and their attendees: fetch all or by date, count, delete a date range,
 * save one, and delete or save attendees by event guid.
 */
using Caltalia.NET.Domain;
using System;
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface ITimetableRepository
    {
        Task<Domain.ClassInstance[]> FetchAllAsync();
        Task<Domain.ClassInstance[]> FetchAsync(DateTime date);
        Task<int> CountAsync();
        Task DeleteAsync(DateTime start, DateTime end);
        Task SaveAsync(Domain.ClassInstance classInstance);
        Task DeleteAttendeesAsync(string eventGuid);
        Task SaveAttendeeAsync(Attendee attendee);
    }
}
