/*
 * Exposes fetch and save for the AppStyles record through IAppStylesRepository. Each interface
 * method hands the call straight to BaseSingleRepository and adds no logic of its own.
 */
using System.Threading.Tasks;
using Caltalia.NET.Domain;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;

namespace Caltalia.NET.Repositories
{
    public class AppStylesRepository : BaseSingleRepository<AppStyles>, IAppStylesRepository
    {
        public AppStylesRepository(ILocalDatabase database) : base(database)
        {
        }
        
        /// <summary>
        /// Explicit interface implementation, so this forwarding runs only through an
        /// IAppStylesRepository reference.
        /// </summary>
        Task<AppStyles> IAppStylesRepository.FetchAsync()
        {
            return base.FetchAsync();
        }

        Task IAppStylesRepository.SaveAsync(AppStyles domain)
        {
            return base.SaveAsync(domain);
        }
    }
}
