/*
 * Holds the single token record, and its explicit interface members forward fetch and save to the
 * single-record base repository.
 */
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class TokenRepository : BaseSingleRepository<Token>, ITokenRepository
    {
        public TokenRepository(ILocalDatabase database) : base(database)
        {
        }

        Task<Token> ITokenRepository.FetchAsync()
        {
            // Forwards to the base, which holds at most one Token.
            return FetchAsync();
        }

        Task ITokenRepository.SaveAsync(Token domain)
        {
            return SaveAsync(domain);
        }
    }
}
