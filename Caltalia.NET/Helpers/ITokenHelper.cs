/*
 * Fetches a token from a cookie dictionary, stores an updated token result and verifies the
 * current token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caltalia.NET.Helpers
{
    public interface ITokenHelper
    {
        Task<TokenResult> FetchAsync(Dictionary<string, string> cookies);
        Task UpdateAsync(TokenResult token);
        Task<TokenVerifyResult> VerifyAsync();
    }
}
