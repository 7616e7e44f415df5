using System.Collections.Generic;
using Caltalia.Core.ViewModels;

namespace Caltalia.XF.ViewModels.CaltaliaWebView
{
    /// <summary>
    /// What the web view page shows; the page binds to FullUrl and Title.
    /// </summary>
    public class CaltaliaWebViewPageModel : BaseViewModel, ICaltaliaWebViewPageModel
    {
        private string _fullUrl;
        private string _title;

        public string FullUrl { get => _fullUrl; set => DoPropertyChanged(ref _fullUrl, value); }
        public Dictionary<string, string> Cookies { get; set; }
        public string Title { get => _title; set => DoPropertyChanged(ref _title, value); }
    }
}
