/*
 * Fetches and saves the site configuration record asynchronously.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface ISiteConfigRepository
    {

        Task<Domain.SiteConfig> FetchAsync();
        Task SaveAsync(Domain.SiteConfig domain);
    }
}
