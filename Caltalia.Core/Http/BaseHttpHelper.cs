using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Caltalia.Core.Helpers;
using Newtonsoft.Json;

namespace Caltalia.Core.Http
{
    /// <summary>
    /// Does the requests for every web helper; a platform subclass sets the fields and supplies
    /// the web view's cookies.
    /// </summary>
    public abstract class BaseHttpHelper : IHttpHelper
    {
        protected IHttpClientHelper _clientHelper;
        protected IWebRequestQueue _webRequestQueue;

        public async Task<T> Fetch<T>(HttpMethod method, string url, Dictionary<string, string> cookies = null, Dictionary<string, string> body = null, object json = null)
        {
            using (var response = await SendAsync(method, url, cookies, body, json))
            {
                if (typeof(T).IsDefined(typeof(XmlRootAttribute), false))
                {
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                    }
                }
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }

        public async Task Send(HttpMethod method, string url, Dictionary<string, string> cookies = null, Dictionary<string, string> body = null, object json = null)
        {
            using (await SendAsync(method, url, cookies, body, json))
            {
            }
        }

        /// <summary>
        /// A download that fails gives null, which the callers take as nothing to write.
        /// </summary>
        public async Task<byte[]> FetchByteArray(HttpMethod method, string url)
        {
            try
            {
                using (var response = await SendAsync(method, url, null, null, null))
                {
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// This helper keeps no cookie jar (cookies are passed per request), so it has none to
        /// report or clear; a platform subclass answers from its web view.
        /// </summary>
        public virtual Task<Dictionary<string, string>> GetCookiesAsync(string url)
        {
            return Task.FromResult(new Dictionary<string, string>());
        }

        public virtual void ClearCookies(string url)
        {
        }

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, Dictionary<string, string> cookies, Dictionary<string, string> body, object json)
        {
            HttpResponseMessage response;
            using (var request = new HttpRequestMessage(method, url))
            {
                if (cookies != null && cookies.Count > 0)
                    request.Headers.TryAddWithoutValidation("Cookie", string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)));

                if (body != null)
                    request.Content = new FormUrlEncodedContent(body);
                else if (json != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");

                response = await _clientHelper.Client.SendAsync(request);
            }

            if (response.IsSuccessStatusCode)
                return response;

            response.Dispose();
            // The query is left out of the message: it carries the token secret.
            var where = method + " " + new Uri(url).GetLeftPart(UriPartial.Path);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new UnauthorizedAccessException(where + " was refused (401).");
            throw new HttpRequestException(where + " failed with " + (int)response.StatusCode + " " + response.ReasonPhrase + ".");
        }
    }
}
