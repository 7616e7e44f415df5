/*
 * Turns a URL into an external session, session or token URL asynchronously.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Helpers
{
    public interface IUrlBuilder
    {
        Task<string> BuildExternalSessionUrlAsync(string url);
        Task<string> BuildSessionUrlAsync(string url);
        Task<string> BuildTokenUrlAsync(string url);

    }
}
