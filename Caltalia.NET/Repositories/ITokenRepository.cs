/*
 * Fetches and saves the stored login token asynchronously.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface ITokenRepository
    {
        Task<Domain.Token> FetchAsync();
        Task SaveAsync(Domain.Token domain);
    }
}
