/*
 * Shows a list of school post messages and opens single messages, or the whole inbox, in a web
 * view page. The constructor stores its dependencies, binds the page to the model and builds the
 * layout once. OnParentSet then loads the messages, subscribes to "MessagesUpdated" for reloads
 * and fills the toolbar. An empty-inbox panel and the list both bind to the model's Messages
 * collection, and exactly one of them is visible at a time. ShowSchoolPostInbox and ShowMessage
 * each fetch the site config, build a session URL that carries the current culture, and push a
 * newly resolved web view page on the main thread.
 */
using Caltalia.Core.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Repositories;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Caltalia.XF.Pages.CaltaliaWebView;
using Caltalia.XF.Cells;
using Caltalia.XF.ViewModels.CaltaliaWebView;
using Xamarin.Forms;
using System.Linq;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels.Messages;
using Caltalia.Net.Helpers;
using System.Collections.ObjectModel;
using Caltalia.NET.Helpers;

namespace Caltalia.NET.Pages.Messages
{
    /// <summary>
    /// Page shown with the navigation bar but without a back button; all data comes from the bound
    /// model.
    /// </summary>
    public class SchoolPostMessagesPage : CaltaliaPage, ISchoolPostMessagesPage
    {
        IContainerHelper _containerHelper;

        ISchoolPostMessagesPageModel _model;

        IMessagingHelper _messagingHelper;

        /// <summary>
        /// Holds the web view page pushed most recently; each ShowSchoolPostInbox or ShowMessage
        /// call overwrites it.
        /// </summary>
        ICaltaliaWebViewPage _webViewPage;

        IFormattedStringHelper _formattedStringHelper;

        IToolbarManager _toolbarManager;

        IUrlBuilder _urlBuilder;

        IResourceHelper _resourceHelper;

        /// <summary>
        /// Created with the field so Build can place it at the bottom of the layout while it is
        /// still empty; OnParentSet adds the toolbar content later.
        /// </summary>
        StackLayout _toolbar = new StackLayout();

        public SchoolPostMessagesPage(IContainerHelper containerHelper, ISchoolPostMessagesPageModel model, IMessagingHelper messagingHelper, IFormattedStringHelper formattedStringHelper, IToolbarManager toolbarManager, IUrlBuilder urlBuilder, IResourceHelper resourceHelper) : base(messagingHelper)
        {
            _containerHelper = containerHelper;

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            // BindingContext is assigned before Build so the Messages bindings resolve against
            // the model.
            BindingContext = _model = model;

            _messagingHelper = messagingHelper;

            _formattedStringHelper = formattedStringHelper;

            _toolbarManager = toolbarManager;

            _urlBuilder = urlBuilder;

            _resourceHelper = resourceHelper;

            Title = "Messages".T();

            Build();
        }

        /// <summary>
        /// Runs on both attach and detach. On detach it only unsubscribes. On attach it loads the
        /// messages first and then subscribes, so any later "MessagesUpdated" message triggers
        /// another load.
        /// </summary>
        protected async override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent == null)
            {
                _messagingHelper.Unsubscribe(this, "MessagesUpdated");
            }
            else
            {
                await _model.LoadAsync();

                _messagingHelper.Subscribe(this, "MessagesUpdated", async () => await _model.LoadAsync());

                // A page that is detached and attached again keeps its children, so this guard
                // stops a second toolbar from being stacked on the first.
                if (_toolbar.Children.Any() == false)
                    _toolbar.AddChild(await _toolbarManager.GetToolbar("Messages".T()));
            }
        }

        /// <summary>
        /// Returns at once because the work is queued to the main thread. Callers such as the tap
        /// handlers cannot await the navigation.
        /// </summary>
        public void ShowSchoolPostInbox()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var siteConfigRepository = _containerHelper.Resolve<ISiteConfigRepository>();

                var config = await siteConfigRepository.FetchAsync();

                var model = _containerHelper.Resolve<ICaltaliaWebViewPageModel>();

                model.Title = "Messages".T();

                // The URL is cleared before the awaited build, so until BuildSessionUrlAsync
                // returns the model carries no address from an earlier call.
                model.FullUrl = "";

                // The culture is appended as the only query string, e.g. SchoolPostUrl + inbox
                // path + "?culture=en-GB". The inbox path must therefore not carry its own query.
                // The path comes from the config read here: the model may not have loaded yet
                // when a notification opens the inbox straight after the push.
                model.FullUrl = await _urlBuilder.BuildSessionUrlAsync(config.SchoolPostUrl + config.SchoolPostInboxUrl + "?culture=" + _resourceHelper.GetCulture().Name);

                _webViewPage = _containerHelper.Resolve<ICaltaliaWebViewPage>();

                await Navigation.PushAsync((Page)_webViewPage);
            });
        }

        /// <summary>
        /// Opens one message at SchoolPostUrl plus url, with "?culture=" and the culture name
        /// appended. As with the inbox, url must not carry its own query string.
        /// </summary>
        public void ShowMessage(string url, long publicationId)
        {
            // Marks the publication read before the main-thread work is queued; this call is not
            // awaited.
            _model.MarkAsRead(publicationId);

            Device.BeginInvokeOnMainThread(async () =>
            {
                var siteConfigRepository = _containerHelper.Resolve<ISiteConfigRepository>();

                var config = await siteConfigRepository.FetchAsync();

                var model = _containerHelper.Resolve<ICaltaliaWebViewPageModel>();

                model.Title = "Message".T();

                model.FullUrl = "";

                model.FullUrl = await _urlBuilder.BuildSessionUrlAsync(config.SchoolPostUrl + url + "?culture=" + _resourceHelper.GetCulture().Name);

                _webViewPage = _containerHelper.Resolve<ICaltaliaWebViewPage>();

                await Navigation.PushAsync((Page)_webViewPage);
            });
        }

        /// <summary>
        /// Visible only while Messages is empty, the inverse of the list's binding. With 0 messages
        /// this panel shows and the list hides; with 3 messages it is the other way round. The link
        /// label opens the full inbox.
        /// </summary>
        StackLayout GetEmptyInbox()
        {
            return new StackLayout
            {
            }
            .IsVisibleBinding("Messages", new PropertyConverter<ObservableCollection<Message>, bool>(m => m.Any() == false))
            .VerticalOptions(LayoutOptions.CenterAndExpand)
            .HorizontalOptions(LayoutOptions.Center)
            .Spacing(16)
            .AddChild(new Image
            {
            }
            .Source("MessagesEmpty.png"))
            .AddChild(new Label
            {
            }
            .HorizontalTextAlignment(TextAlignment.Center)
            .Text("You have no new messages.".T()))
            .AddChild(new Label
            {
            }
            .HorizontalOptions(LayoutOptions.Center)
            .SetStyle(CaltaliaStyleModifier.Link)
            .HorizontalTextAlignment(TextAlignment.Center)
            .AddTapGestureRecognizer(() => ShowSchoolPostInbox())
            .Text("Go to Messages".T()));
        }

        /// <summary>
        /// Stacks the empty-inbox panel, the message list and the toolbar. The list's footer link
        /// also opens the full inbox. The ItemSelected handler resets SelectedItem to null, so no
        /// row stays highlighted; opening a message is left to each cell's tap gesture.
        /// </summary>
        void Build()
        {
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            }
            .AddChild(GetEmptyInbox())
            .AddChild(new ListView()
            .IsVisibleBinding("Messages", new PropertyConverter<ObservableCollection<Message>, bool>(m => m.Any()))
            .VerticalOptions(LayoutOptions.FillAndExpand)
            .HorizontalOptions(LayoutOptions.Fill)
            .HasUnevenRows(true)
            .Footer(new StackLayout()
            .AddTapGestureRecognizer(() => ShowSchoolPostInbox())
            .AddChild(new Label
            {
            }
            .SetStyle(CaltaliaStyleModifier.Link)
            .Margin(10, 10)
            .HorizontalOptions(LayoutOptions.CenterAndExpand)
            .HeightRequest(50)
            .Text("View all messages".T())))
            .ItemsSourceBinding("Messages")
            .AddItemSelected((sender, args) =>
            {
                ((ListView)sender).SelectedItem = null;
            })
            .ItemTemplate(() =>
            {
                // Each cell is a two-column grid. Two dot labels share the Auto column: the
                // transparent one always keeps the column's width, so text does not shift when the
                // visible dot, shown only while Read is false, disappears. The title is bold while
                // the message is unread, and the body is rendered through the helper's converter,
                // which is given this page's Navigation.
                return new CaltaliaViewCell
                {
                    View = new Grid {
                    }
                    .Margin(10, 10)
                    .AddTapGestureRecognizer(async (Grid g) =>
                    {
                        // Taps on a cell whose binding context is not a Message are ignored.
                        if (!(g.BindingContext is Message message))
                            return;

                        await _model.MarkAsRead(message.Id);

                        ShowMessage(message.Url, message.Id);

                        // Runs while the navigation queued by ShowMessage may still be pending,
                        // and reloads the list so the read markers reflect the change.
                        await _model.LoadAsync();
                    })
                    .AddColumn(GridLength.Auto)
                    .AddColumn(GridLength.Star)
                    .AddChild(new Label {
                    }
                    .Row(0)
                    .Column(0)
                    .SetStyle(CaltaliaStyleModifier.Error)
                    .VerticalOptions(LayoutOptions.Start)
                    .Text("\u25CF")
                    .TextColor(Color.Transparent))
                    .AddChild(new Label {
                    }
                    .Row(0)
                    .Column(0)
                    .SetStyle(CaltaliaStyleModifier.Error)
                    .VerticalOptions(LayoutOptions.Start)
                    .IsVisibleBinding("Read", new PropertyConverter<bool, bool>(b => b == false))
                    .Text("\u25CF"))
                    .AddChild(new StackLayout {
                    }
                    .Row(0)
                    .Column(1)
                    .Spacing(2)
                    .AddChild(new Label {
                    }
                    .VerticalOptions(LayoutOptions.Start)
                    .TextBinding("Title")
                    .SetStyle(CaltaliaStyle.Body, new[] { CaltaliaStyleModifier.Heading }, new IStyleModifierBinding[] { new StyleModifierBinding<bool>(CaltaliaStyleModifier.Bold, "Read", b => b == false) }))
                    .AddChild(new Label {
                    }
                    .SetStyle(CaltaliaStyle.Body)
                    .VerticalOptions(LayoutOptions.Start)
                    .FormattedTextBinding("Body", _formattedStringHelper.GetConverter(Navigation)))
                    .AddChild(new Label {
                    }
                    .SetStyle(CaltaliaStyle.TertiaryOpaque)
                    .VerticalOptions(LayoutOptions.Start)
                    .TextBinding("DetailedFromDescription")
                    .TextColor(Color.Gray)))
                };
            }))
            .AddChild(_toolbar);
        }
    }
}
