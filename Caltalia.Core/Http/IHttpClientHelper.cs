using System.Net.Http;

namespace Caltalia.Core.Http
{
    public interface IHttpClientHelper
    {
        /// <summary>
        /// The one HttpClient the app sends with.
        /// </summary>
        HttpClient Client { get; }
    }
}
