/*
 * Web view page contract: push and pop callbacks, a cookie setup call, and an external-browser
 * flag.
 */
using System;

namespace Caltalia.XF.Pages.CaltaliaWebView
{
    public interface ICaltaliaWebViewPage
    {
        bool OpenExternalBrowserOnNavigation { get; set; }
        Action OnPush { get; set; }
        Action OnPop { get; set; }
        void SetCookies();
    }
}
