// Stand-in for the Xamarin.Forms Android WebView renderer: loads a WebView's pages for real over HTTP, with the device's cookie jar.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Webkit;
using Xamarin.Forms;

namespace AndroidDevice
{
    /// <summary>
    /// A link on the page shown: its text and absolute address.
    /// </summary>
    public sealed record Link(string Text, string Href);

    /// <summary>
    /// What a WebView shows. Setting its Source or tapping a link navigates: Navigating
    /// (which may cancel), a GET through the default proxy with CookieManager's cookies for the
    /// URL and the WebView's own Cookies, each Set-Cookie stored in CookieManager, redirects
    /// followed here (each raising Navigating again), then Navigated with the final URL.
    /// file:///android_asset/ reads the head's assets; an HtmlWebViewSource shows its Html.
    /// </summary>
    public sealed class Browser : IWebViewDelegate
    {
        private const string AssetPrefix = "file:///android_asset/";
        private const string UserAgent = "Mozilla/5.0 (Linux; Android 13; Handset; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/120.0.0.0 Mobile Safari/537.36";
        private static readonly ConditionalWeakTable<WebView, Browser> s_browsers = new ConditionalWeakTable<WebView, Browser>();

        private readonly WebView _webView;
        private int _navigation;

        private Browser(WebView webView)
        {
            _webView = webView;
            webView.PropertyChanged += (s, e) =>
            {
                // A WebView whose page has left the app (popped) has lost its renderer: it loads nothing.
                if (e.PropertyName == WebView.SourceProperty.PropertyName && InApp(webView))
                {
                    webView.Source?.Load(this);
                }
            };
            Activities.Post(() => webView.Source?.Load(this));
        }

        public string Url { get; private set; }
        public string Title { get; private set; }
        public IReadOnlyList<Link> Links { get; private set; } = new Link[0];

        /// <summary>
        /// Taps the first link whose text is linkText; the page loads in the background.
        /// </summary>
        public void Tap(string linkText)
        {
            var link = Links.FirstOrDefault(l => l.Text == linkText)
                ?? throw new ArgumentException($"No link \"{linkText}\" on {Url}.", nameof(linkText));
            Handset.Run(() => { _ = NavigateAsync(link.Href, WebNavigationEvent.NewPage); });
        }

        public override string ToString() => $"{Url} \"{Title}\"";

        internal static Browser For(WebView webView) => s_browsers.GetValue(webView, w => new Browser(w));

        void IWebViewDelegate.LoadUrl(string url) => _ = NavigateAsync(url, WebNavigationEvent.NewPage);

        void IWebViewDelegate.LoadHtml(string html, string baseUrl)
        {
            var url = baseUrl ?? "about:blank";
            _navigation++;
            if (Navigating(url, WebNavigationEvent.NewPage))
            {
                Show(url, html, WebNavigationEvent.NewPage, WebNavigationResult.Success);
            }
        }

        private bool Navigating(string url, WebNavigationEvent kind)
        {
            var args = new WebNavigatingEventArgs(kind, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)_webView).SendNavigating(args);
            return !args.Cancel;
        }

        private async Task NavigateAsync(string url, WebNavigationEvent kind)
        {
            // A javascript: URL is ignored here and raises no event. A real Android WebView runs
            // the script in the current page instead.
            if (url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            var navigation = ++_navigation;
            if (!Navigating(url, kind))
            {
                return;
            }
            string html = "";
            var result = WebNavigationResult.Success;
            try
            {
                if (url.StartsWith(AssetPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    html = await File.ReadAllTextAsync(AssetManager.PathOf(Uri.UnescapeDataString(url.Substring(AssetPrefix.Length).Split('?', '#')[0])));
                }
                else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    if (!Handset.Online)
                    {
                        throw new HttpRequestException("net::ERR_INTERNET_DISCONNECTED");
                    }
                    using (var handler = new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false })
                    using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) })
                    {
                        for (int hops = 0; ; hops++)
                        {
                            // Only the document itself is fetched, with GET. Unlike a real
                            // WebView, no script on the page runs and no image, stylesheet or
                            // frame is loaded.
                            var request = new HttpRequestMessage(HttpMethod.Get, url);
                            request.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
                            var cookies = string.Join("; ", new[] { CookieManager.Instance.GetCookie(url), _webView.Cookies?.GetCookieHeader(new Uri(url)) }.Where(c => !string.IsNullOrEmpty(c)));
                            if (cookies.Length > 0)
                            {
                                request.Headers.TryAddWithoutValidation("Cookie", cookies);
                            }
                            using (var response = await client.SendAsync(request))
                            {
                                if (response.Headers.TryGetValues("Set-Cookie", out var setCookies))
                                {
                                    foreach (var setCookie in setCookies)
                                    {
                                        CookieManager.Instance.SetCookie(url, setCookie);
                                    }
                                }
                                var location = response.Headers.Location;
                                if ((int)response.StatusCode / 100 == 3 && location != null && hops < 20)
                                {
                                    url = new Uri(new Uri(url), location).AbsoluteUri;
                                    if (navigation != _navigation)
                                    {
                                        return;
                                    }
                                    if (!Navigating(url, WebNavigationEvent.NewPage))
                                    {
                                        return;
                                    }
                                    continue;
                                }
                                html = await response.Content.ReadAsStringAsync();
                                break;
                            }
                        }
                    }
                }
                else if (url != "about:blank")
                {
                    throw new NotSupportedException("net::ERR_UNKNOWN_URL_SCHEME");
                }
            }
            catch (TaskCanceledException)
            {
                result = WebNavigationResult.Timeout;
            }
            catch (Exception e)
            {
                result = WebNavigationResult.Failure;
                html = "<html><head><title>Webpage not available</title></head><body>" + WebUtility.HtmlEncode(e.Message) + "</body></html>";
            }
            if (navigation == _navigation)
            {
                Show(url, html, kind, result);
            }
        }

        private void Show(string url, string html, WebNavigationEvent kind, WebNavigationResult result)
        {
            Url = url;
            Title = Text(Regex.Match(html, @"<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value);
            // Links are read from the raw HTML by pattern, so links that page scripts would add in
            // a real WebView are missing. A base element is not honoured: hrefs resolve against
            // the page URL only.
            Links = Regex.Matches(html, @"<a\b[^>]*?\bhref\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                .Select(m => new Link(Text(m.Groups[4].Value), Absolute(url, WebUtility.HtmlDecode(m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value))))
                .ToList();
            ((IWebViewController)_webView).SendNavigated(new WebNavigatedEventArgs(kind, new UrlWebViewSource { Url = url }, url, result));
        }

        private static bool InApp(Element element)
        {
            while (element != null && !(element is Application))
            {
                element = element.Parent;
            }
            return element != null;
        }

        private static string Text(string html) => Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")), @"\s+", " ").Trim();

        private static string Absolute(string baseUrl, string href)
            => Uri.TryCreate(baseUrl, UriKind.Absolute, out var baseUri) && Uri.TryCreate(baseUri, href, out var uri) ? uri.AbsoluteUri : href;
    }
}
