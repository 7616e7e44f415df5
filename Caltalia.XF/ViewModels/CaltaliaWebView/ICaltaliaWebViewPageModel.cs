/*
 * Web view page model contract: a full URL, a string dictionary of cookies and a title.
 */
using System.Collections.Generic;

namespace Caltalia.XF.ViewModels.CaltaliaWebView
{
    public interface ICaltaliaWebViewPageModel
    {
        string FullUrl { get; set; }
        Dictionary<string, string> Cookies { get; set; }
        string Title { get; set; }
    }
}
