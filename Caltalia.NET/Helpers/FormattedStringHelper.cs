/*
 * Turns plain text into a Xamarin.Forms FormattedString in which each http or https address
 * becomes an underlined, tappable span, via the converter that GetConverter returns. The converter
 * first collects the matched addresses, then walks the text, splitting it into plain spans and
 * link spans. On tap, IsCaltaliaUrl compares the link with the configured base URL. Matching links
 * are turned into session URLs and shown in a resolved web view page on iOS or opened by the OS
 * elsewhere; all other links open directly.
 */
using System;

using System.Collections.Generic;
using System.Text.RegularExpressions;

using Xamarin.Forms;

using Caltalia.Core.Helpers;
using Caltalia.NET.Helpers;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.ViewModels.CaltaliaWebView;
using Caltalia.XF.Pages.CaltaliaWebView;

namespace Caltalia.Net.Helpers
{
    public class FormattedStringHelper : IFormattedStringHelper
    {
        private IAppSettings _appSettings;
        private ITokenRepository _tokenRepository;
        private IPlatformHelper _platformHelper;
        private IContainerHelper _containerHelper;
        private IUrlBuilder _urlBuilder;

        public FormattedStringHelper(IAppSettings appSettings, ITokenRepository tokenRepository, IPlatformHelper platformHelper, IContainerHelper containerHelper, IUrlBuilder urlBuilder)
        {
            _appSettings = appSettings;
            _tokenRepository = tokenRepository;
            _platformHelper = platformHelper;
            _containerHelper = containerHelper;
            _urlBuilder = urlBuilder;
        }

        /// <summary>
        /// The navigation passed in is captured by every tap handler and is used only for the iOS
        /// page push.
        /// </summary>
        public PropertyConverter<string, FormattedString> GetConverter(INavigation navigation)
        {
            return new PropertyConverter<string, FormattedString>((plainString) =>
            {
                var urls = new List<string>();

                var regex = new Regex(
                    @"\b(?:https?://|www\.)\S+\b",
                    RegexOptions.Compiled | RegexOptions.IgnoreCase);

                foreach (Match match in regex.Matches(plainString))
                {
                    if (Uri.TryCreate(match.Value, UriKind.Absolute, out Uri uri))
                    {
                        if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                        {
                            urls.Add(match.Value);
                        }
                    }
                }

                var fNewText = new FormattedString();

                foreach (var url in urls)
                {
                    var ix = plainString.IndexOf(url);
                    // An index of 0 means the remaining text starts with the link, so no empty
                    // leading span is added.
                    if (ix > 0)
                    {
                        // Add non-link text
                        fNewText.AddSpan(new Span
                        {
                            Text = plainString.Substring(0, ix)
                        });

                        // Keeping the text from the link onward lets the later
                        // Substring(url.Length) drop exactly the link.
                        plainString = plainString.Substring(ix);
                    }

                    // Add link portion
                    var linkSpan = new Span()
                    {
                        TextColor = StyleExtensions.LinkTextColor,
                        TextDecorations = TextDecorations.Underline,
                        Text = url
                    };

                    // Each iteration's url is captured separately, so every span opens its own
                    // address.
                    linkSpan.AddTapGestureRecognizer(async () =>
                    {
                        // If we have a link that points to caltalia, then we need to use our webview so we can inject session details 
                        if (IsCaltaliaUrl(url))
                        {
                            // Only the Resource.aspx check is case-insensitive; the address
                            // itself keeps its case.
                            var firefyWebUrl = url;
                            
                            // Slight workaround for Resource.aspx not playing nice when we pass it in a fullurl
                            if (firefyWebUrl.ToLower().Contains("/resource.aspx?"))
                            {
                                // The Contains check requires a "?" to be present already, so the
                                // flag is appended with "&".
                                firefyWebUrl = firefyWebUrl + "&officeint=on";
                            }

                            // The session URL is built at tap time, not when the text is
                            // converted.
                            firefyWebUrl = await _urlBuilder.BuildSessionUrlAsync(firefyWebUrl);

                            
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                var webview = _containerHelper.Resolve<ICaltaliaWebViewPageModel>();
                                webview.Title = "Caltalia";
                                // Clearing first makes the final assignment a change from the
                                // preceding value whenever the address is non-empty.
                                webview.FullUrl = "";
                                webview.FullUrl = firefyWebUrl;
                                var newpage = _containerHelper.Resolve<ICaltaliaWebViewPage>();

                                await navigation.PushAsync((Page)newpage);
                            }
                            else
                            {
                                Device.OpenUri(new Uri(firefyWebUrl));
                            }
                        }
                        else
                        {
                            Device.OpenUri(new Uri(url));
                        }
                    });

                    fNewText.AddSpan(linkSpan);

                    // Removes the link itself, leaving only the text after it for the next search
                    // or the trailing span.
                    plainString = plainString.Substring(url.Length);
                }

                // Add last un-linked text
                if (!string.IsNullOrEmpty(plainString))
                {
                    fNewText.AddSpan(new Span
                    {
                        Text = plainString
                    });
                }

                // The extra newline span is added only on iOS and only when at least one link was
                // found.
                if (urls.Count > 0 && Device.RuntimePlatform == Device.iOS)
                {
                    // On IOS add newline
                    fNewText.AddSpan(new Span().Text(Environment.NewLine));
                }

                return fNewText;
            }, null);
        }

        private bool IsCaltaliaUrl(string url)
        {
            var baseUrl = _appSettings.BaseUrl;
            if (string.IsNullOrEmpty(baseUrl) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return false;
            }

            if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri baseUri)
                || (baseUri.Scheme != Uri.UriSchemeHttp && baseUri.Scheme != Uri.UriSchemeHttps))
            {
                if (!Uri.TryCreate(uri.Scheme + "://" + baseUrl.TrimStart('/'), UriKind.Absolute, out baseUri))
                {
                    return false;
                }
            }

            // Scheme and host are compared case-insensitively. Port uses the scheme default when
            // omitted, so https :443 equals no port. The path check is a plain string prefix test.
            return string.Equals(uri.Scheme, baseUri.Scheme, StringComparison.OrdinalIgnoreCase)
                && string.Equals(uri.Host, baseUri.Host, StringComparison.OrdinalIgnoreCase)
                && uri.Port == baseUri.Port
                && uri.AbsolutePath.StartsWith(baseUri.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

    }
}
