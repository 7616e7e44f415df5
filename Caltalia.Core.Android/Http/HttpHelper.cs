/*
 * Handles cookies for the shared HTTP helper through the WebView CookieManager; the constructor
 * only fills the base class's client and queue fields.
 */
using System;
using System.Threading.Tasks;
using Android.Webkit;
using Caltalia.Core.Http;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Caltalia.Core.Android.Http
{
	[ExcludeFromCodeCoverage]
	public class HttpHelper: BaseHttpHelper
	{
		public HttpHelper(IHttpClientHelper clientHelper, Caltalia.Core.Helpers.IWebRequestQueue webRequestQueue)
        {
            _clientHelper=clientHelper;
            _webRequestQueue=webRequestQueue;
        }

		public override async Task<Dictionary<string,string>> GetCookiesAsync(string url)
		{
			var result = CookieManager.Instance.GetCookie(url);
            var cookies = new Dictionary<string,string>();
            if(!String.IsNullOrEmpty(result))
            {
				// A header such as "a=1; b=x=y" becomes a→1 and b→x=y, since each pair splits at
				// its first '='; exact duplicate pairs are dropped first.
				cookies = result.Split("; ").Distinct()
               				.Select(item => item.Split(new[] { '=' }, 2)).ToDictionary(s => s[0], s => s[1]);
            }
            return await Task.FromResult(cookies);
		}

		public override void ClearCookies(string url)
		{
           		CookieManager.Instance.RemoveAllCookie();
		}
	}
}
