using System;
using System.Linq;
using Caltalia.Net.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.ViewModels.Messages;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Forms;
using static Caltalia.NET.Resx.StringExtensions;

namespace Caltalia.NET.Pages.Messages
{
    public class MessagesPage : CaltaliaPage, IMessagesPage
    {
        private IFormattedStringHelper _formattedStringHelper;
        private IToolbarManager _toolbarManager;
        /// <summary>
        /// The model is read from BindingContext on each use, so replacing the binding context also
        /// changes the model the page acts on.
        /// </summary>
        private IMessagesPageModel _model => BindingContext as IMessagesPageModel;
        /// <summary>
        /// Empty placeholder that keeps the toolbar's place in the layout until the toolbar has
        /// loaded.
        /// </summary>
        private StackLayout _toolbar = new StackLayout();
        public MessagesPage(IMessagesPageModel model, IFormattedStringHelper formattedStringHelper, IToolbarManager toolbarManager, IMessagingHelper messagingHelper): base(messagingHelper)
        {
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            BindingContext = model;
            _formattedStringHelper = formattedStringHelper;
            _toolbarManager = toolbarManager;
            Title = "Messages".T();
            Build();
        }

        /// <summary>
        /// async void because it overrides a void method; exceptions thrown after an await are not
        /// returned to the caller.
        /// </summary>
        protected override async void OnParentSet()
        {
            base.OnParentSet();
            //You need to wait for the parent to be set to access navigation; which is bad, because the view needs the parent BEFORE it renders.
            //HOWEVER, we only need this until the navigation is available; so that seems like an acceptable solution, provided we don't need to load data from the network via navigation so that's something we will want to eliminate if we don't need it right away.
            if (Parent != null)
            {
                // Clearing before loading runs on the main thread because the bound list view
                // watches this collection.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    _model.Messages.Clear();
                    await _model.LoadAsync();
                });

                // The page can be attached again after leaving, so the toolbar is added only once
                // to avoid adding it twice.
                if (!_toolbar.Children.Any())
                {
                    _toolbar.AddChild(await _toolbarManager.GetToolbar("Messages".T()));
                }
            }
        }

        private void Build()
        {
            //==Just a note on Toolbar Structure: GetToolbar is an ASYNC method; that is "await able", because we need to have our paralax toolbars pre-loaded. However, we also need a View RIGHT AWAY when we initialize the page.
            //The best way to solve this was to create a placeholder that we just populate AFTER the parent has been set - this ensures that we keep all of our UI elements and the toolbar at the same level - which is what makes this work.
            Content = new StackLayout()
                    .AddChild(GetSegmentedControlBar(GetTab("Inbox".T(), _model.FilterOnInbox), GetTab("Archived".T(), "Archived", _model.FilterOnArchived)))
                    .AddChild(new ListView()
                        .VerticalOptions(LayoutOptions.FillAndExpand).HorizontalOptions(LayoutOptions.Fill)
                        .HasUnevenRows(true)
                        .Footer(new StackLayout())
                        .AddItemAppearing(CellAppearing)
                        .AddItemDisappearing(CellDisappearing)
                        .ItemsSourceBinding("Messages")
                        .SelectedItemBinding("SelectedItem")
                        .ItemTemplate(() =>
                        {
                            return new ViewCell()
                                .AddContextAction(new MenuItem()
                                    .TextBinding("Archived", new PropertyConverter<bool, string>(b => b ? "Unarchive".T() : "Archive".T()))
                                    .CommandBinding(".", new PropertyConverter<object, Command>(o => new Command(() => { _model.ToggleArchived(o as Message); }))))
                                .View(new StackLayout().Margin(20, 10).Spacing(4)
                                .AddChild(new Label().LineHeight(1.2)
                                    .SetStyle(CaltaliaStyle.Regular, null, new StyleModifierBinding<bool>(CaltaliaStyleModifier.Low, "Read", (b) => { return !b; }))
                                    .FormattedTextBinding("Body", _formattedStringHelper.GetConverter(Navigation)))
                                .AddChild(new Label().LineHeight(1.2)
                                    .SetStyle(CaltaliaStyle.Title, null, new StyleModifierBinding<bool>(CaltaliaStyleModifier.Low, "Read", (b) => { return !b; }))
                                    .TextBinding("FromDescription"))
                                        ); }))
                .AddChild(_toolbar);

            // Runs after Content is set so it works on tabs that already exist.
            UpdateSelectedFrame();
        }

        private void CellAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Items that scroll into view are handed to the model, which tracks which messages are
            // visible so they can be marked as seen.
            _model.AddVisibleModel(e.Item as Message);
        }

        private void CellDisappearing(object sender, ItemVisibilityEventArgs e)
        {
            // Items that scroll out of view are removed from the model's visible set so they stop
            // counting as seen.
            _model.RemoveVisibleModel(e.Item as Message);
        }
    }
}
