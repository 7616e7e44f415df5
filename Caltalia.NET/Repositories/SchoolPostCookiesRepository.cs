/*
 * Stores school post cookies in the local database, using only what the base repository provides.
 */
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class SchoolPostCookiesRepository : BaseRepository<SchoolPostCookie>, ISchoolPostCookiesRepository
    {
        public SchoolPostCookiesRepository(ILocalDatabase database) : base(database)
        {
        }
    }
}
