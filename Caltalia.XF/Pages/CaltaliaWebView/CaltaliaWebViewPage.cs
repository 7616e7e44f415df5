using System;
using System.Net;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.ViewModels.CaltaliaWebView;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Caltalia.XF.Pages.CaltaliaWebView
{
    /// <summary>
    /// Shows the model's FullUrl in a web view under the model's Title. With
    /// OpenExternalBrowserOnNavigation set, once the first page has loaded any further navigation
    /// opens in the device's browser instead.
    /// </summary>
    public class CaltaliaWebViewPage : CaltaliaPage, ICaltaliaWebViewPage
    {
        private readonly ICaltaliaWebViewPageModel _model;
        private readonly Views.CaltaliaWebView _webView;
        private bool _loaded;

        public bool OpenExternalBrowserOnNavigation { get; set; }
        public Action OnPush { get; set; }
        public Action OnPop { get; set; }

        public CaltaliaWebViewPage(ICaltaliaWebViewPageModel model, IMessagingHelper messagingHelper) : base(messagingHelper)
        {
            _model = model;
            this.TitleBinding(nameof(ICaltaliaWebViewPageModel.Title));
            Content = _webView = new Views.CaltaliaWebView()
                .VerticalOptions(LayoutOptions.FillAndExpand)
                .HorizontalOptions(LayoutOptions.FillAndExpand)
                .SourceBinding(nameof(ICaltaliaWebViewPageModel.FullUrl), new PropertyConverter<string, WebViewSource>(url =>
                {
                    // The cookies go to the web view before each address it is given.
                    SetCookies();
                    return url;
                }));
            _webView.Navigated += (sender, e) => _loaded = true;
            _webView.Navigating += async (sender, e) =>
            {
                if (!OpenExternalBrowserOnNavigation || !_loaded)
                    return;
                e.Cancel = true;
                await Launcher.OpenAsync(e.Url);
            };
            BindingContext = model;
        }

        /// <summary>
        /// Hands the model's cookies to the web view for the host of FullUrl.
        /// </summary>
        public void SetCookies()
        {
            if (_model.Cookies == null || !Uri.TryCreate(_model.FullUrl, UriKind.Absolute, out var uri))
                return;
            var cookies = new CookieContainer();
            foreach (var cookie in _model.Cookies)
                cookies.Add(uri, new Cookie(cookie.Key, cookie.Value));
            _webView.Cookies = cookies;
        }

        /// <summary>
        /// A navigation page sets the parent on push and clears it on pop.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
                OnPush?.Invoke();
            else
                OnPop?.Invoke();
        }
    }
}
