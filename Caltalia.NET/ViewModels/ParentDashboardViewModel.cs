using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Pages;
using Caltalia.NET.Pages.Bookmarks;
using Caltalia.NET.Pages.Messages;
using Caltalia.NET.Repositories;
using Caltalia.NET.Resx;
using Caltalia.NET.Settings;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages.CaltaliaWebView;
using Caltalia.XF.ViewModels.CaltaliaWebView;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    /// <summary>
    /// Dashboard page model for a parent. It exposes unread counts, school branding and children,
    /// and opens the related pages. It must be disposed to drop its message subscriptions.
    /// </summary>
    public class ParentDashboardViewModel : Caltalia.XF.ViewModels.BasePageModel, IParentDashboardViewModel, IDisposable
    {

        private int _unreadBookmarkCount = 0;
        private int _unreadMessageCount = 0;
        private bool _brandingEnabled = false;
        private bool _showSchoolLogo = false;
        private string _schoolNameTextColor;
        private string _backgroundColor;
        private string _schoolLogoLocalPath;

        public int UnreadBookmarkCount
        {
            get
            {
                return _unreadBookmarkCount;
            }
            private set
            {
                DoPropertyChanged(ref _unreadBookmarkCount, value);
                // Every assignment is broadcast, so other views can show the same unread count.
                _messagingHelper.Send<int>("UnreadBookmarks", value);
            }
        }

        public string BookmarkTitle
        {
            get
            {
                return GetBookmarkTitle();
            }
        }

        public int UnreadMessageCount
        {
            get
            {
                return _unreadMessageCount;
            }
            private set
            {
                DoPropertyChanged(ref _unreadMessageCount, value);
                // Every assignment is broadcast on "UnreadMessages", just as the bookmark count
                // is.
                _messagingHelper.Send<int>("UnreadMessages", value);
            }
        }

        public bool BrandingEnabled
        {
            get
            {
                return _brandingEnabled;
            }
            private set
            {
                DoPropertyChanged(ref _brandingEnabled, value);
            }
        }

        public bool ShowSchoolLogo
        {
            get
            {
                return _showSchoolLogo;
            }
            private set
            {
                DoPropertyChanged(ref _showSchoolLogo, value);
            }
        }

        public string SchoolNameTextColor
        {
            get
            {
                return _schoolNameTextColor;
            }
            private set
            {
                DoPropertyChanged(ref _schoolNameTextColor, value);
            }
        }

        public string BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            private set
            {
                DoPropertyChanged(ref _backgroundColor, value);
            }
        }

        public string SchoolLogoLocalPath
        {
            get
            {
                return _schoolLogoLocalPath;
            }
            private set
            {
                DoPropertyChanged(ref _schoolLogoLocalPath, value);
            }
        }

        public string MessageTitle
        {
            get
            {
                return GetMessageTitle();
            }
        }

        public Action BookmarksTapped { get; }
        public Action MessagesTapped { get; }

        public Action<string> ViewAllTasksTapped { get; }

        public Func<IChildModel, Task> ChildTapped { get; }

        private IContainerHelper _containerHelper;
        private ISiteConfigManager _siteConfigManager;

        private Caltalia.Core.Helpers.ILog _log;
        private IAppStylesRepository _appStylesRepository;
        private IBookmarksRepository _bookmarksRepository;
        private ISchoolPostMessagesRepository _schoolPostMessagesRepository;
        private IMessagesRepository _messagesRepository;
        private IChildrenRepository _childrenRepository;
        private ISiteConfigRepository _siteConfigRepository;
        private IHttpHelper _httpHelper;
        private IFileHelper _fileHelper;
        private IMapper _mapper;
        private IUrlBuilder _urlBuilder;
        private IAppSettings _appSettings;
        private IMessagingHelper _messagingHelper;

        public Action ChildrenLoaded { get; set; }

        public List<ChildModel> Children { get; private set;} = new List<ChildModel>();

        public string SchoolName
        {
            get
            {
                return _appSettings.SchoolName;
            }
        }

        public string WebsiteLinkTitle
        {
            get
            {
                // The school name is put into the translated format string.
                return String.Format("{0} Caltalia Website".T(), _appSettings.SchoolName);
            }
        }

        public string WebsiteLinkUrl
        {
            get
            {
                return "/";
            }
        }

        public ParentDashboardViewModel(IContainerHelper containerHelper,
        ISiteConfigManager siteConfigManager,
        IAppStylesRepository appStylesRepository,
        IBookmarksRepository bookmarksRepository,
        ISchoolPostMessagesRepository schoolPostMessagesRepository,
        IMessagesRepository messagesRepository,
        IChildrenRepository childrenRepository,
        ISiteConfigRepository siteConfigRepository,
        IHttpHelper httpHelper,
        IFileHelper fileHelper,
        AutoMapper.IMapper mapper,
        IUrlBuilder urlBuilder,
        IAppSettings appSettings,
        IMessagingHelper messagingHelper
        )
        {
            _containerHelper = containerHelper;
            _siteConfigManager = siteConfigManager;
            // The log is taken from the container, not injected like the other dependencies.
            _log = _containerHelper.Resolve<Caltalia.Core.Helpers.ILog>();
            _appStylesRepository = appStylesRepository;
            _bookmarksRepository = bookmarksRepository;
            _schoolPostMessagesRepository = schoolPostMessagesRepository;
            _messagesRepository = messagesRepository;
            _childrenRepository = childrenRepository;
            _siteConfigRepository = siteConfigRepository;
            _httpHelper = httpHelper;
            _fileHelper = fileHelper;
            _mapper = mapper;
            _urlBuilder = urlBuilder;
            _appSettings = appSettings;
            _messagingHelper = messagingHelper;
            BookmarksTapped = async () => await OpenBookmarksAsync();
            MessagesTapped = async () => await OpenMessagesAsync();
            ViewAllTasksTapped = async (String guid)=> await ViewAllTasksAsync(guid);
            ChildTapped = async (m)=> await OpenProfileAsync(m);
            // The subscriptions stay active until Dispose removes them.
            SetupMessageListeners();
        }

        private void SetupMessageListeners() {
            // The string array sent with the message is ignored; styles are reloaded from the
            // repository.
            _messagingHelper.Subscribe<string[]>(this, "AppStylesUpdated", async (values) => await LoadAppStyles());
            _messagingHelper.Subscribe(this, "BookmarksUpdated", async () => await LoadBookmarkCount());
            _messagingHelper.Subscribe(this, "MessagesUpdated", async () => await LoadMessagesCount());
            _messagingHelper.Subscribe(this, "ChildrenUpdated", async () => await LoadChildren());
            _messagingHelper.Subscribe(this, "OpenMessages", async () => await OpenMessagesAsync());
            // Calls the overload that takes a guid. It resets the stack and can select a bookmark.
            _messagingHelper.Subscribe<string>(this, "OpenBookmarks", async (guid) =>   await OpenBookmarksAsync(guid));
            _messagingHelper.Subscribe<string>(this, "OpenSchoolPostMessage", async (publicationId) => await OpenSchoolPostMessageAsync(publicationId));
            _messagingHelper.Subscribe(this, "OpenSchoolPostMessages", async () => await OpenSchoolPostMessagesAsync());
            _messagingHelper.Subscribe(this, "SiteConfigUpdated", async () => await SiteConfigUpdated());
        }

        private async Task OpenSchoolPostMessagesAsync()
        {
            _log.I();
            var page = _containerHelper.Resolve<ISchoolPostMessagesPage>();
            //This can return false if the user opens task responses from Notification click, and if they come from there and then open Messages then
            //the messages tab will not be opened. So I want to just push the page on top without the animation and then things are focused correctly
            await Navigation.PushAsync((Page)page, false);
            // The inbox is shown only after the page has been pushed.
            page.ShowSchoolPostInbox();
        }

        private async Task OpenSchoolPostMessageAsync(string publicationId)
        {
            _log.I();
            var page = _containerHelper.Resolve<ISchoolPostMessagesPage>();
            await Navigation.PushAsync((Page)page, false);

            var siteConfig = await _siteConfigRepository.FetchAsync();

            // The page address is the inbox URL plus "/" plus the id. The id must also parse as a
            // long, or the next line throws.
            var url = siteConfig.SchoolPostInboxUrl + "/" + publicationId;
            page.ShowMessage(url, long.Parse(publicationId));
        }

        private async Task SiteConfigUpdated()
        {
            _log.I();
            await LoadMessagesCount();
        }

        private async Task ViewAllTasksAsync(String guid)
        {
            var page = _containerHelper.Resolve<IStudentTaskListPage>();
            // Data is loaded before the push, so the page appears already filled.
            await page.LoadAsync(guid, null);
            await Navigation.PushAsync((Page)page, false);
        }

        /// <summary>
        /// Runs one step at a time: styles, counts, then children.
        /// </summary>
        public async Task LoadAsync()
        {
            await LoadAppStyles();
            await LoadBookmarkCount();
            await LoadMessagesCount();
            await LoadChildren();
        }

        bool _disposed = false;

        private async Task LoadChildren()
        {
            // Stops a late "ChildrenUpdated" from rebuilding the list after Dispose.
            if (_disposed)
            {
                return;
            }

            var children = await _childrenRepository.FetchAllAsync();
            Children.Clear();
            Console.WriteLine("LoadChildrenM1: " + children?.Length);
            Console.WriteLine("LoadChildrenM2: " + Children.Count);
            if (children != null)
            {
                foreach (Child c in children)
                {
                    // Each child model comes from the container and then has its values mapped
                    // onto it. It shares this page's Navigation and is loaded before it is added.
                    var child = (ChildModel)_containerHelper.Resolve<IChildModel>();
                    _mapper.Map<Child, ChildModel>(c, child);
                    child.Navigation = Navigation;
                    await child.LoadAsync();
                    Children.Add(child);
                }
            }
            Console.WriteLine("LoadChildrenM3: " + Children.Count);

            // Callers are told only after every child has finished loading.
            ChildrenLoaded?.Invoke();
        }

        private async Task LoadAppStyles()
        {
            var appStyles = await _appStylesRepository.FetchAsync();
            if (appStyles != null)
            {
                BrandingEnabled = appStyles.BrandingEnabled;
                // The logo is shown only when a local path is stored.
                ShowSchoolLogo = appStyles.SchoolLogoLocalPath != null;
                SchoolNameTextColor = appStyles.SchoolNameColor;
                BackgroundColor = appStyles.SecondaryColor;
                SchoolLogoLocalPath = _fileHelper.CurrentLocalPathForFilePath(appStyles.SchoolLogoLocalPath);
            }
            else
            {
                // With no styles stored, only branding is turned off. The colours and logo keep
                // their previous values.
                BrandingEnabled = false;
            }
        }

        private async Task LoadMessagesCount()
        {
            // The "schoolpost-messaging" switch decides which message store the count comes from.
            // OpenMessagesAsync uses the same switch to pick the page.
            if (await _siteConfigManager.Enabled("schoolpost-messaging")) {
                var messages = await _schoolPostMessagesRepository.FetchAllAsync();
                UnreadMessageCount = messages.Count(c => !c.Read);
            } else {
                var messages = await _messagesRepository.FetchAllAsync();
                UnreadMessageCount = messages.Count(c => !c.Read);
            }
            // The title is computed from the count, so its binding has to be refreshed by hand.
            DoPropertyChanged("MessageTitle");
        }

        private async Task LoadBookmarkCount()
        {
            var bookmarks = await _bookmarksRepository.FetchAllAsync();
            UnreadBookmarkCount = bookmarks.Count(c => !c.Read);
            DoPropertyChanged("BookmarkTitle");
        }

        private String GetBookmarkTitle()
        {
            // 0 gives the "none" text, 1 the singular text, and any other value the plural text.
            switch (UnreadBookmarkCount)
            {
                case 0:
                    return "No bookmarks to read".T();
                case 1:
                    return "Bookmark to read".T();
                default:
                    return "Bookmarks to read".T();
            }
        }

        private String GetMessageTitle()
        {
            switch (UnreadMessageCount)
            {
                case 0:
                    return "No messages to read".T();
                case 1:
                    return "Message to read".T();
                default:
                    return "Messages to read".T();
            }
        }

        private async Task OpenBookmarksAsync()
        {
            _log.I();

            // Nothing happens if bookmarks are already on top, so the page is not pushed twice.
            if (Navigation.NavigationStack.Last() is IBookmarksPage)
                return;

            var page = _containerHelper.Resolve<IBookmarksPage>();
            await Navigation.PushAsync((Page)page, false);

            // Keeps only the root and the new page. For example, root, A, B, Bookmarks becomes
            // root, Bookmarks.
            while (Navigation.NavigationStack.Count > 2)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }
        /// <summary>
        /// Entry point used by messaging. It always rebuilds the stack as root plus a new bookmarks
        /// page.
        /// </summary>
        private async Task OpenBookmarksAsync(String guid = null)
        {
            _log.I(guid);
            var page = _containerHelper.Resolve<IBookmarksPage>();
            //Reset the stack
            await Navigation.PopToRootAsync(false);//This seems a bit drastic, but with how it is setup there is no other way to get a owner...parent instance of IBookmarksPage

            ((Page)page).Parent = null;
            // The page's Parent is cleared before the push so it can be attached to this
            // navigation.
            await Navigation.PushAsync((Page)page, false);
            // A bookmark is selected only for a non-empty guid, and only after the page has been
            // pushed.
            if (!String.IsNullOrEmpty(guid))
            {
                await page.SelectBookmark(guid);
            }
        }

        private async Task OpenMessagesAsync()
        {
            _log.I();
            // Nothing happens if either kind of messages page is already on top.
            if (Navigation.NavigationStack.Last() is ISchoolPostMessagesPage || Navigation.NavigationStack.Last() is IMessagesPage)
                return;

            Page page = null;
            if (await _siteConfigManager.Enabled("schoolpost-messaging")) {
                page = (Page)_containerHelper.Resolve<ISchoolPostMessagesPage>();
            } else {
                page = (Page)_containerHelper.Resolve<IMessagesPage>();
            }
            //This can return false if the user opens task responses from Notification click, and if they come from there and then open Messages then
            //the messages tab will not be opened. So I want to just push the page on top without the animation and then things are focused correctly
            await Navigation.PushAsync(page,false);

            // Trims the stack to root plus the messages page, just as the bookmarks path does.
            while(Navigation.NavigationStack.Count > 2) {
                 Navigation.RemovePage(Navigation.NavigationStack[1]);
            }

        }

        private async Task OpenProfileAsync(IChildModel child)
        {
            var vm = _containerHelper.Resolve<ICaltaliaWebViewPageModel>();
            vm.Title = child.ProfileTitle;
            // The URL is cleared before the await, so the page never keeps an earlier address.
            vm.FullUrl = "";

            // The guid is URL-encoded so that characters in it cannot break the query string.
            vm.FullUrl = await _urlBuilder.BuildSessionUrlAsync("profile?guid=" + System.Web.HttpUtility.UrlEncode(child.Guid));
            
            var page = _containerHelper.Resolve<ICaltaliaWebViewPage>();
            // Links followed from the profile open in the external browser.
            page.OpenExternalBrowserOnNavigation = true;
            await Navigation.PushAsync((Page)page);
        }

        public async Task ViewTask(String childGuid, String taskId)
        {
            var task = await _containerHelper.Resolve<ITasksRepository>().FetchById(taskId);
            var page = _containerHelper.Resolve<ITaskResponsesPage>();
            // The task is looked up only to supply its title. The page is set up before it is
            // pushed.
            await page.SetTaskAsync(task.Title, childGuid, taskId);
            await Navigation.PushAsync((Page)page);
        }

        public void Dispose() {
            // Flagged first so that a LoadChildren already running stops at its check.
            _disposed = true;
            _messagingHelper.Unsubscribe<string[]>(this, "AppStylesUpdated");
            _messagingHelper.Unsubscribe(this, "BookmarksUpdated");
            _messagingHelper.Unsubscribe(this, "MessagesUpdated");
            _messagingHelper.Unsubscribe(this, "ChildrenUpdated");
            _messagingHelper.Unsubscribe(this, "OpenMessages");
            // Typed subscriptions must be removed with the same type argument, or they stay
            // registered.
            _messagingHelper.Unsubscribe<string>(this, "OpenBookmarks");
            _messagingHelper.Unsubscribe<String>(this, "OpenSchoolPostMessage");
            _messagingHelper.Unsubscribe(this, "OpenSchoolPostMessages");
            _messagingHelper.Unsubscribe(this, "SiteConfigUpdated");
        }

    }

}
