/*
 * Shows the stored bookmarks of one type, either "Recommended" or "Personal", newest first, and
 * opens a chosen one in a web view page model resolved from the container. The constructor
 * subscribes to "BookmarksUpdated" and Dispose removes that subscription. Marking a bookmark read
 * saves it and sends the same message, so every subscribed instance, this one included, reloads
 * its list. ShowBookmark must be assigned before a bookmark is selected, because it is invoked
 * directly.
 */
using AutoMapper;
using DomainBookmark = Caltalia.NET.Domain.Bookmark;
using Caltalia.Core.Helpers;
using Caltalia.NET.Repositories;
using Caltalia.NET.WebHelpers;
using Caltalia.XF.Helpers;
using Caltalia.XF.ViewModels;
using Caltalia.XF.ViewModels.CaltaliaWebView;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caltalia.NET.Helpers;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Bookmarks
{
  public class BookmarksPageModel : BasePageModel, IBookmarksPageModel, IDisposable
  {
    /// <summary>
    /// Matched with an exact, case-sensitive Equals against each domain bookmark's Type, so any
    /// other Type value is never listed.
    /// </summary>
    private string _filterType = "Recommended";
    private IMapper _mapper;
    private IBookmarksRepository _bookmarksRepository;
    private IContainerHelper _containerHelper;
    private IUrlBuilder _urlBuilder;
    private IMessagingHelper _messagingHelper;

    public Action ShowBookmark { get; set; }

    public ObservableCollection<Bookmark> Bookmarks { get; } = new ObservableCollection<Bookmark>();
    public ICommand FilterOnRecommended { get; }
    public ICommand FilterOnPersonal { get; }

    public BookmarksPageModel(
      IMapper mapper, 
      IBookmarksRepository bookmarksRepository, 
      IContainerHelper containerHelper,
      IUrlBuilder urlBuilder,
      IMessagingHelper messagingHelper)
    {
      _mapper = mapper;
      _bookmarksRepository = bookmarksRepository;
      _containerHelper = containerHelper;
      _urlBuilder = urlBuilder;
      _messagingHelper = messagingHelper;

      FilterOnRecommended = new Command(async () => await FilterOnRecommendedAsync());
      FilterOnPersonal = new Command(async () => await FilterOnPersonalAsync());

      // Besides outside updates, this also fires after MarkAsRead here, which reloads the list
      // with the saved read state.
      _messagingHelper.Subscribe(this, "BookmarksUpdated", async () => await LoadAsync());
    }

    public void Dispose()
    {
      _messagingHelper.Unsubscribe(this, "BookmarksUpdated");
    }

    public async Task LoadAsync()
    {
      var models = await _bookmarksRepository.FetchAllAsync();
      // The fetch runs on the calling thread, but the collection is bound to the UI, so clearing
      // and refilling it happen on the main thread.
      Device.BeginInvokeOnMainThread(() =>
      {
        Bookmarks.Clear();
        foreach (var item in models.OrderByDescending(o => o.Created))
        {
          if (item.Type.Equals(_filterType))
          {
            Bookmarks.Add(_mapper.Map<Bookmark>(item));
          }
        }
        DoPropertyChanged(nameof(Bookmarks));
      });
    }

    public async Task SelectBookmark(Bookmark bookmark)
    {
      if (bookmark == null)
        return;
      // Title and FullUrl are set on the resolved web view model before ShowBookmark is invoked.
      // The URL comes from the builder's session URL for the bookmark's SimpleUrl.
      var webViewPageModel = _containerHelper.Resolve<ICaltaliaWebViewPageModel>();
      webViewPageModel.Title = bookmark.Title;
      webViewPageModel.FullUrl = await _urlBuilder.BuildSessionUrlAsync(bookmark.SimpleUrl);
      ShowBookmark();
      // Marking read comes after the page is shown, so the save and the reload it triggers happen
      // once the bookmark is open.
      await MarkAsRead(bookmark);
    }

    public async Task SelectBookmark(string guid)
    {
      if (string.IsNullOrEmpty(guid))
        return;
      var bookmark = await _bookmarksRepository.FetchById(guid);
      // The domain record is mapped to a row view model so that both overloads share the same open
      // and mark-read path.
      await SelectBookmark(_mapper.Map<Bookmark>(bookmark));
    }

    /// <summary>
    /// Mark Bookmark as Read
    /// </summary>
    /// <param name="bookmark"></param>
    async Task MarkAsRead(Bookmark bookmark)
    {
      // The row flag is set before the lookup, so the visible row shows read even when no stored
      // record is found.
      bookmark.Read = true;
      var domain = await _bookmarksRepository.FetchById(bookmark.Guid);
      if (domain != null)
      {
        domain.Read = true;
        await _bookmarksRepository.SaveAsync(domain);
        _messagingHelper.Send("BookmarksUpdated");
      }
    }

    async Task FilterOnRecommendedAsync()
    {
      // Choosing the filter already in use does nothing, which avoids a needless reload.
      if (_filterType == "Recommended")
        return;
      _filterType = "Recommended";
      await LoadAsync();
    }

    async Task FilterOnPersonalAsync()
    {
      if (_filterType == "Personal")
        return;
      _filterType = "Personal";
      await LoadAsync();
    }
  }
}
