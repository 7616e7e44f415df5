/*
 * Fetches all stored NetMedia cookies and saves them one at a time.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface INetMediaCookiesRepository
    {
        Task<Domain.NetMediaCookie[]> FetchAllAsync();
        Task SaveAsync(Domain.NetMediaCookie domain);
    }
}
