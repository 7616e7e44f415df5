/*
 * Opens a site page inside the app. It resolves a web-view page model, sets its title, and gives
 * it a session URL built from a path or full URL. It then resolves the page and pushes it onto the
 * navigation stack.
 */
using Caltalia.Core.Helpers;
using Caltalia.XF.Pages.CaltaliaWebView;
using Caltalia.XF.ViewModels.CaltaliaWebView;
using Xamarin.Forms;

namespace Caltalia.NET.Helpers
{
    public class WebViewHelper : IWebViewHelper
    {
        private IContainerHelper _containerHelper;
        private IUrlBuilder _urlBuilder;

        public WebViewHelper(
            IContainerHelper containerHelper,
            IUrlBuilder urlBuilder)
        {
            _containerHelper = containerHelper;
            _urlBuilder = urlBuilder;
        }

        /// <summary>
        /// Being async void, the caller cannot await it, and an exception after the first await
        /// does not reach the caller.
        /// </summary>
        public async void OpenCaltaliaWebpage(INavigation navigation, string title, string partOrFullUrl)
        {
            var viewmodel = _containerHelper.Resolve<ICaltaliaWebViewPageModel>();
            viewmodel.Title = title;
            // FullUrl is emptied before the session URL is awaited, so the model holds no earlier
            // URL during that wait.
            viewmodel.FullUrl = "";
            viewmodel.FullUrl = await _urlBuilder.BuildSessionUrlAsync(partOrFullUrl);
            var page = _containerHelper.Resolve<ICaltaliaWebViewPage>();
            await navigation.PushAsync((Page)page);
        }
    }
}
