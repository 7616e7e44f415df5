/*
 * Holds the single site configuration record, and its explicit interface members forward fetch and
 * save to the single-record base repository.
 */
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class SiteConfigRepository : BaseSingleRepository<SiteConfig>, ISiteConfigRepository
    {
        public SiteConfigRepository(ILocalDatabase database) : base(database)
        {
        }

        Task<SiteConfig> ISiteConfigRepository.FetchAsync()
        {
            // Forwards to the base, which holds at most one SiteConfig.
            return FetchAsync();
        }

        Task ISiteConfigRepository.SaveAsync(SiteConfig domain)
        {
            return SaveAsync(domain);
        }
    }
}
