/*
 * Fetches and saves the app styles record asynchronously.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface IAppStylesRepository
    {
        Task<Domain.AppStyles> FetchAsync();
        Task SaveAsync(Domain.AppStyles domain);
    }
}
