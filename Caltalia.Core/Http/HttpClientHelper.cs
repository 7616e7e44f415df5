using System.Net.Http;

namespace Caltalia.Core.Http
{
    /// <summary>
    /// Uses the platform's default handler and proxy. The handler keeps no cookies of its own, so
    /// a Cookie header set on a request is sent as given.
    /// </summary>
    public class HttpClientHelper : IHttpClientHelper
    {
        public HttpClient Client { get; } = new HttpClient(new HttpClientHandler { UseCookies = false });
    }
}
