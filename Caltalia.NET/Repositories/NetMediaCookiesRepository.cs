/*
 * Stores media cookies in the local database, using only what the base repository provides.
 */
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class NetMediaCookiesRepository : BaseRepository<NetMediaCookie>, INetMediaCookiesRepository
    {
        public NetMediaCookiesRepository(ILocalDatabase database) : base(database)
        {
        }
    }
}
