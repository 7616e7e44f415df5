/*
 * Fetches all stored school post cookies and saves them one at a time.
 */
using Caltalia.NET.Domain;
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface ISchoolPostCookiesRepository
    {
        Task<SchoolPostCookie[]> FetchAllAsync();
        Task SaveAsync(SchoolPostCookie domain);
    }
}
