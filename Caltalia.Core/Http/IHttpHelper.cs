using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Caltalia.Core.Http
{
    /// <summary>
    /// Web requests of the app. A 401 reply throws UnauthorizedAccessException, any other failed
    /// reply HttpRequestException.
    /// </summary>
    public interface IHttpHelper
    {
        /// <summary>
        /// Sends the request and reads the reply as T: XML for types marked [XmlRoot], JSON
        /// otherwise. cookies go as one Cookie header, body as a form post, json as a JSON body.
        /// </summary>
        Task<T> Fetch<T>(HttpMethod method, string url, Dictionary<string, string> cookies = null, Dictionary<string, string> body = null, object json = null);
        /// <summary>
        /// As Fetch, with the reply body left unread.
        /// </summary>
        Task Send(HttpMethod method, string url, Dictionary<string, string> cookies = null, Dictionary<string, string> body = null, object json = null);
        /// <summary>
        /// The reply's bytes; null when the download fails (other than a 401).
        /// </summary>
        Task<byte[]> FetchByteArray(HttpMethod method, string url);
        /// <summary>
        /// The cookies the platform's web view holds for the url.
        /// </summary>
        Task<Dictionary<string, string>> GetCookiesAsync(string url);
        void ClearCookies(string url);
    }
}
