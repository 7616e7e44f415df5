/*
 * View model for one bookmark row. Only Read raises change notifications, so a bound row updates
 * when the bookmark is marked read, while FromDescription joins the sender with the creation date.
 */
using Caltalia.Core.ViewModels;
using Caltalia.NET.Resx;
using Xamarin.Forms;
using System;

namespace Caltalia.NET.ViewModels.Bookmarks
{
  public class Bookmark : BaseViewModel
  {
    private bool _read;

    public string Guid { get; set; }
    public string Title { get; set; }
    public string SimpleUrl { get; set; }
    public string Breadcrumb { get; set; }
    public string FromName { get; set; }
    public bool Read
    {
      get => _read;
      set => DoPropertyChanged(ref _read, value);
    }
    public DateTimeOffset Created { get; set; }
    /// <summary>
    /// The format text is translated first, and "d" is the current culture's short date pattern.
    /// </summary>
    public string FromDescription => string.Format("By {0} on {1}".T(), FromName, Created.ToString("d"));
  }
}
