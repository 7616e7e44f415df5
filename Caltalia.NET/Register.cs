/*
 * Builds the app's Autofac container. It first applies the caller's registrations, then maps each
 * page, page model, helper, web helper, repository and sync manager interface to its
 * implementation, mostly as shared singletons, and returns the built container. ITasksWebHelper is
 * registered as a factory that picks one of two task helpers from a site config flag. That factory
 * reads the container from a captured variable set only after Build, so it can't be resolved
 * before SetupDI has built the container.
 */
using System;
using Autofac;
using Caltalia.Core.Database;
using Caltalia.Core.Helpers;
using Caltalia.NET.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Mappings;
using Caltalia.NET.Pages.Settings;
using Caltalia.NET.Pages.Settings.ItemPageModels;
using Caltalia.NET.Pages.Settings.ItemPages;
using Caltalia.NET.Pages.Timetable;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.NET.ViewModels.Settings;
using Caltalia.NET.ViewModels.Timetable;
using Caltalia.NET.WebHelpers;
using Caltalia.XF.Helpers;
using AutoMapper;
using Caltalia.Core.Http;
using Caltalia.NET.ViewModels.Messages;
using Caltalia.NET.Pages.Messages;
using Caltalia.NET.Helpers.TaskStatus;
using Caltalia.NET.Pages.Bookmarks;
using Caltalia.NET.ViewModels.Bookmarks;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.XF.Pages.CaltaliaWebView;
using Caltalia.XF.ViewModels.CaltaliaWebView;
using Caltalia.NET.Pages;
using Caltalia.Net.Helpers;
using Caltalia.NET.Pages.CalendarDayPicker;
using Caltalia.NET.ViewModels;
using Caltalia.Core.Repositories;

namespace Caltalia.NET
{
	public static class Register
	{
		/// <summary>
		/// Any type the registrations below depend on but don't register must come from
		/// additionalRegistrations, or resolving it throws. A null additionalRegistrations throws
		/// NullReferenceException, because the delegate is invoked directly.
		/// </summary>
		public static IContainer SetupDI(Action<ContainerBuilder> additionalRegistrations)
		{
			var b = new ContainerBuilder();
			// Declared before any registration so the ITasksWebHelper lambda can capture the
			// variable itself. The lambda reads it only when it runs, so it sees the container
			// assigned after Build; run any earlier, it would find null.
			IContainer container = null;
			// The caller's registrations go in first. Under Autofac's default, the last
			// registration for a service wins, so a shared registration below replaces a caller's
			// registration for the same interface. The exceptions are the IfNotRegistered entries
			// (IFileViewer and IEnvironmentInfo), where the caller's version is kept.
			additionalRegistrations.Invoke(b);

			// SingleInstance means one object for the container's lifetime, shared by every
			// consumer, so any state it holds is visible app-wide.
			b.RegisterType<Log>().As<ILog>().SingleInstance();
			b.RegisterType<AppHelper>().As<IAppHelper>().SingleInstance();

			b.RegisterType<AddPersonalTaskPage>().As<IAddPersonalTaskPage>().SingleInstance();
			b.RegisterType<AddPersonalTaskPageModel>().As<IAddPersonalTaskPageModel>().SingleInstance();

			b.RegisterType<ClassPickerPage>().As<IClassPickerPage>().SingleInstance();
			b.RegisterType<ClassPickerPageModel>().As<IClassPickerPageModel>().SingleInstance();

			b.RegisterType<SchoolCodePageModel>().As<ISchoolCodePageModel>().SingleInstance();
			b.RegisterType<SchoolCodePage>().As<ISchoolCodePage>().SingleInstance();

			// Login page and model are InstancePerDependency, so each resolve builds a new object
			// with no state left from an earlier login screen.
			b.RegisterType<LoginPage>().As<ILoginPage>().InstancePerDependency();
			b.RegisterType<LoginPageModel>().As<ILoginPageModel>().InstancePerDependency();
			b.RegisterType<ParentDashboardViewModel>().As<IParentDashboardViewModel>().SingleInstance();

			b.RegisterType<BookmarksPage>().As<IBookmarksPage>().SingleInstance();
			b.RegisterType<BookmarksPageModel>().As<IBookmarksPageModel>().SingleInstance();

			b.RegisterType<StudentTaskListPage>().As<IStudentTaskListPage>().SingleInstance();
			b.RegisterType<StudentTaskListPageModel>().As<IStudentTaskListPageModel>().SingleInstance();

			b.RegisterType<TaskSortOrderPage>().As<ITaskSortOrderPage>().SingleInstance();
			b.RegisterType<TaskSortOrderPageModel>().As<ITaskSortOrderPageModel>().SingleInstance();

			b.RegisterType<TaskFilterPage>().As<ITaskFilterPage>().SingleInstance();
			b.RegisterType<TaskFilterPageModel>().As<ITaskFilterPageModel>().SingleInstance();

			// Only the page is registered here, with a new instance created on each resolve.
			b.RegisterType<TaskFilterSelectionPage>().As<ITaskFilterSelectionPage>().InstancePerDependency();

			// Each resolve gives a new web view page, but the page model on the next line is one
			// shared instance. Every web view page that takes it therefore works on the same
			// model.
			b.RegisterType<CaltaliaWebViewPage>().As<ICaltaliaWebViewPage>().InstancePerDependency();
			b.RegisterType<CaltaliaWebViewPageModel>().As<ICaltaliaWebViewPageModel>().SingleInstance();

			// InstancePerDependency, so each resolve of IChildModel yields a separate object.
			b.RegisterType<ChildModel>().As<IChildModel>().InstancePerDependency();
			b.RegisterType<DashboardNavigatorPage>().As<IDashboardNavigatorPage>().SingleInstance();
			// PropertiesAutowired makes Autofac, after running the constructor, also fill public
			// writable properties whose types it can resolve.
			b.RegisterType<TimetablePage>().As<ITimetablePage>().PropertiesAutowired().InstancePerDependency();
			b.RegisterType<TimetablePageModel>().As<ITimetablePageModel>().InstancePerDependency();
			b.RegisterType<SingleTimetablePage>().As<ISingleTimetablePage>().PropertiesAutowired().InstancePerDependency();
			b.RegisterType<SingleTimetablePageModel>().As<ISingleTimetablePageModel>().PropertiesAutowired().InstancePerDependency();

			// The calendar day picker page and its model are both created anew on each resolve,
			// unlike most pages here.
			b.RegisterType<CalendarDayPickerPage>().As<ICalendarDayPickerPage>().InstancePerDependency();
			b.RegisterType<CalendarDayPickerPageModel>().As<ICalendarDayPickerPageModel>().InstancePerDependency();

			b.RegisterType<TaskResponsesPage>().As<ITaskResponsesPage>().SingleInstance();
			b.RegisterType<TaskResponsesPageModel>().As<ITaskResponsesPageModel>().SingleInstance();

			b.RegisterType<MessagesPage>().As<IMessagesPage>().SingleInstance();
			b.RegisterType<MessagesPageModel>().As<IMessagesPageModel>().SingleInstance();

			b.RegisterType<SchoolPostMessagesPage>().As<ISchoolPostMessagesPage>().SingleInstance();
			b.RegisterType<SchoolPostMessagesPageModel>().As<ISchoolPostMessagesPageModel>().SingleInstance();

			b.RegisterType<SettingsPage>().As<ISettingsPage>().SingleInstance();
			b.RegisterType<FeedbackPage>().As<IFeedbackPage>().SingleInstance();
			b.RegisterType<FeedbackPageModel>().As<IFeedbackPageModel>().SingleInstance();
			b.RegisterType<HelpPage>().As<IHelpPage>().SingleInstance();
			b.RegisterType<LegalPage>().As<ILegalPage>().SingleInstance();
			b.RegisterType<LogoutPage>().As<ILogoutPage>().SingleInstance();
			b.RegisterType<LanguagePage>().As<ILanguagePage>().SingleInstance();
			b.RegisterType<LanguagePageModel>().As<ILanguagePageModel>().SingleInstance();
			b.RegisterType<VersionPage>().As<IVersionPage>().SingleInstance();
			b.RegisterType<VersionPageModel>().As<IVersionPageModel>().SingleInstance();

			b.RegisterType<HttpClientHelper>().As<IHttpClientHelper>().SingleInstance();
			b.RegisterType<SchoolCodeHelper>().As<ISchoolCodeHelper>().SingleInstance();
			b.RegisterType<ContainerHelper>().As<IContainerHelper>().SingleInstance();
			b.RegisterType<AppSettings>().As<IAppSettings>().SingleInstance();
			b.RegisterType<TokenHelper>().As<ITokenHelper>().SingleInstance();
			b.RegisterType<NavigationHelper>().As<INavigationHelper>().SingleInstance();
			b.RegisterType<ThreadingHelper>().As<IThreadingHelper>().SingleInstance();

			b.RegisterType<FileHelper>().As<IFileHelper>().SingleInstance();
			b.RegisterType<TaskStatusHelper>().As<ITaskStatusHelper>().SingleInstance();
			// One shared queue, so requests queued from any part of the app land in the same
			// object.
			b.RegisterType<WebRequestQueue>().As<IWebRequestQueue>().SingleInstance();
			b.RegisterType<WebViewHelper>().As<IWebViewHelper>().SingleInstance();
			b.RegisterType<LogoutHelper>().As<ILogoutHelper>().SingleInstance();
			b.RegisterType<MessagingHelper>().As<IMessagingHelper>().SingleInstance();
			b.RegisterType<ResourceHelper>().As<IResourceHelper>().SingleInstance();
			b.RegisterType<AttachmentHelper>().As<IAttachmentHelper>().SingleInstance();
			b.RegisterType<MediaPickerHelper>().As<IMediaPickerHelper>().SingleInstance();
			// IfNotRegistered keeps an IFileViewer registered by additionalRegistrations. This
			// FileViewer is used only when the caller registered none.
			b.RegisterType<FileViewer>().As<IFileViewer>().IfNotRegistered(typeof(IFileViewer)).SingleInstance();

			b.RegisterType<StartupWebHelper>().As<IStartupWebHelper>().SingleInstance();
			b.RegisterType<AppStylesWebHelper>().As<IAppStylesWebHelper>().SingleInstance();
			b.RegisterType<BookmarksWebHelper>().As<IBookmarksWebHelper>().SingleInstance();
			b.RegisterType<MessagesWebHelper>().As<IMessagesWebHelper>().SingleInstance();
			b.RegisterType<ChildrenWebHelper>().As<IChildrenWebHelper>().SingleInstance();
			b.RegisterType<GroupsWebHelper>().As<IGroupsWebHelper>().SingleInstance();

			b.RegisterType<ParticipatingInWebHelper>().As<IParticipatingInWebHelper>().SingleInstance();

			// These two are registered by concrete type only, with no interface, so they can be
			// resolved only as themselves; the ITasksWebHelper factory below resolves them that
			// way. Both are singletons, so every resolve that takes the same branch returns the
			// same object.
			b.RegisterType<TasksV2ApiWebHelper>().SingleInstance();
			b.RegisterType<TasksBySourceWebHelper>().SingleInstance();

			// Currently there are two API requests for getting tasks:
			//   TasksV2ApiWebHelper        - the default request
			//   TasksBySourceWebHelper     - used instead when the `task-listing-mobile-all` feature is enabled in the config
			b.Register<ITasksWebHelper>((c) =>
			{
				// Resolves from the built container, not from the lambda's context, so this only
				// works after Build. The async config check is blocked on synchronously, so each
				// resolve of ITasksWebHelper waits for it. It runs on the pool: resolved on the main
				// thread, its awaits would wait for the thread this call blocks.
				if (System.Threading.Tasks.Task.Run(() => container.Resolve<ISiteConfigManager>().Enabled("task-listing-mobile-all")).ConfigureAwait(false).GetAwaiter().GetResult())
					return container.Resolve<TasksBySourceWebHelper>();

				// When Enabled returns false, the V2 API helper is used. Because the registration
				// is InstancePerDependency, the flag is checked again on each resolve. A singleton
				// that takes ITasksWebHelper in its constructor, however, keeps whichever helper
				// was chosen when it was built.
				return container.Resolve<TasksV2ApiWebHelper>();

			}).As<ITasksWebHelper>().InstancePerDependency();

			b.RegisterType<RubricWebHelper>().As<IRubricWebHelper>().SingleInstance();

			b.RegisterType<ConnectivityHelper>().As<IConnectivityHelper>().SingleInstance();
			// One SQLite database object, shared by every repository that depends on
			// ILocalDatabase.
			b.RegisterType<SQLiteDatabase>().As<ILocalDatabase>().SingleInstance();

			b.RegisterType<TokenRepository>().As<ITokenRepository>().SingleInstance();
			b.RegisterType<AppStylesRepository>().As<IAppStylesRepository>().SingleInstance();
			b.RegisterType<BookmarksRepository>().As<IBookmarksRepository>().SingleInstance();
			b.RegisterType<MessagesRepository>().As<IMessagesRepository>().SingleInstance();
			b.RegisterType<ChildrenRepository>().As<IChildrenRepository>().SingleInstance();
			b.RegisterType<GroupsRepository>().As<IGroupsRepository>().SingleInstance();
			b.RegisterType<TasksRepository>().As<ITasksRepository>().SingleInstance();
			b.RegisterType<TaskRecipientsRepository>().As<ITaskRecipientsRepository>().SingleInstance();
			b.RegisterType<TaskResponseRepository>().As<ITaskResponseRepository>().SingleInstance();
			b.RegisterType<TaskClassesRepository>().As<ITaskClassesRepository>().SingleInstance();
			b.RegisterType<RubricsRepository>().As<IRubricsRepository>().SingleInstance();
			b.RegisterType<WebRequestRepository>().As<IWebRequestRepository>().SingleInstance();

			b.RegisterType<TimetableRepository>().As<ITimetableRepository>().SingleInstance();
			b.RegisterType<ClassPreferencesRepository>().As<IClassPreferencesRepository>().SingleInstance();

			// One instance each of the general, site config, school post, timetable and groups
			// sync managers, shared by all their consumers.
			b.RegisterType<SyncManager>().As<ISyncManager>().SingleInstance();
			b.RegisterType<SiteConfigSyncManager>().As<ISiteConfigSyncManager>().SingleInstance();
			b.RegisterType<SchoolPostSyncManager>().As<ISchoolPostSyncManager>().SingleInstance();
			b.RegisterType<TimetableSyncManager>().As<ITimetableSyncManager>().SingleInstance();
			b.RegisterType<GroupsSyncManager>().As<IGroupsSyncManager>().SingleInstance();

			b.RegisterType<SiteConfigWebHelper>().As<ISiteConfigWebHelper>().SingleInstance();
			b.RegisterType<SiteConfigRepository>().As<ISiteConfigRepository>().SingleInstance();
			b.RegisterType<SiteConfigManager>().As<ISiteConfigManager>().SingleInstance();

			b.RegisterType<SchoolPostMessagesWebHelper>().As<ISchoolPostMessagesWebHelper>().SingleInstance();
			b.RegisterType<SchoolPostMessagesRepository>().As<ISchoolPostMessagesRepository>().SingleInstance();
			b.RegisterType<SchoolPostCookiesRepository>().As<ISchoolPostCookiesRepository>().SingleInstance();
			b.RegisterType<TimetableWebHelper>().As<ITimetableWebHelper>().SingleInstance();

			b.RegisterType<UrlBuilder>().As<IUrlBuilder>().SingleInstance();
			// As with IFileViewer, an IEnvironmentInfo from additionalRegistrations takes
			// precedence over this one.
			b.RegisterType<EnvironmentInfo>().As<IEnvironmentInfo>().IfNotRegistered(typeof(IEnvironmentInfo)).SingleInstance();

			// Each consumer gets its own FormattedStringHelper instance.
			b.RegisterType<FormattedStringHelper>().As<IFormattedStringHelper>().InstancePerDependency();

			// Registered as its own concrete type, so it is requested as TaskResponseModel and a
			// new one is created each time.
			b.RegisterType<TaskResponseModel>().InstancePerDependency();
			b.RegisterType<TaskResponseFileHelper>().As<ITaskResponseFileHelper>().SingleInstance();
			// InstancePerDependency, so each page or model that asks for IToolbarManager gets its
			// own instance.
			b.RegisterType<ToolbarManager>().As<IToolbarManager>().InstancePerDependency();
			b.RegisterType<NetMediaCookiesRepository>().As<INetMediaCookiesRepository>().SingleInstance();
			// CreateMap runs once, here, during setup. The resulting IMapper object is registered
			// as an instance, so every consumer receives that same mapper.
			b.RegisterInstance(MappingCreator.CreateMap()).As<IMapper>();

			// Assigning the built container here is what lets the ITasksWebHelper factory resolve
			// its dependencies.
			container = b.Build();
			return container;
		}
	}
}
