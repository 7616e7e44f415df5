/*
 * Shows a day-by-day planner bound to the timetable page model. A header with previous and next
 * arrows around a bound title steps between days, and a carousel bound to the model's Days and
 * CurrentDay shows one day per item, each drawn by a view resolved from the container. A toolbar
 * button runs the model's calendar command with "Date" as its parameter. Each time the page gains
 * a parent it queues the model's jump to today on the main thread, and it adds the shared toolbar
 * only while the holder is empty.
 */
using System;
using System.Linq;

using Caltalia.Core.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels.Timetable;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Caltalia.XF.Views;

using NodaTime;

using Xamarin.Forms;

namespace Caltalia.NET.Pages.Timetable
{
    public class TimetablePage : CaltaliaPage, ITimetablePage
    {
        /// <summary>
        /// Same object as BindingContext; every string binding below, from Title to Days and
        /// CurrentDay, resolves against it.
        /// </summary>
        private ITimetablePageModel _model;
        private IToolbarManager _toolbarManager;
        /// <summary>
        /// Empty holder at the bottom of the page; OnParentSet fills it once.
        /// </summary>
        private StackLayout _toolbar = new();
        private IContainerHelper _containerHelper;

        public TimetablePage(ITimetablePageModel timetablePageModel, IToolbarManager toolbarManager, IMessagingHelper messagingHelper, IContainerHelper containerHelper) : base(messagingHelper)
        {
            BindingContext = _model =  timetablePageModel;
            _toolbarManager = toolbarManager;
            _containerHelper = containerHelper;
            // Gives the model this page's navigation so the model's commands can push pages
            // themselves.
            _model.Navigation = Navigation;
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            Title = "Planner".T();
            // The command binding names CalendarCommand and the parameter is the string "Date", so
            // the model gets that literal each time the button runs.
            ToolbarItems.Add(new ToolbarItem()
                                    .IconImageSource("Timetable.png")
                                    .CommandBinding(nameof(ITimetablePageModel.CalendarCommand))
                                    .CommandParameter("Date")
                            );

            Build();
        }

        private void Build()
        {

            Content =
            new StackLayout()
            {
                Children =
                {
                    // days
                    new StackLayout()
                    {
                        // FillAndExpand lets the day area take all remaining height, leaving the
                        // toolbar holder at the bottom; the carousel inside snaps to a single
                        // centred day per swipe.
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.FromRgb(226, 229, 234),

                        Children =
                        {
                            // header
                            new Grid()
                            {
                                // Three columns, Auto, Star and Auto, hold the previous arrow, the
                                // stretching title and the next arrow.
                                Children =
                                {
                                    new CaltaliaImage()
                                    {
                                        // The same right-pointing image rotated 180 degrees serves
                                        // as the previous-day arrow.
                                        Source = "NavRight.png",
                                        Rotation = 180,
                                        Margin = new Thickness(10, 5),
                                        TintColor = Color.Blue
                                    }.Row(0).Column(0).AddTapGestureRecognizer(_model.PreviousDay),
                                    new Label()
                                    {
                                        HorizontalOptions = LayoutOptions.Center,
                                        Margin = new Thickness(0, 10)
                                    }.Row(0).Column(1).TextBinding(nameof(ITimetablePageModel.Title)),
                                    new CaltaliaImage()
                                    {
                                        Source ="NavRight.png",
                                        Margin = new Thickness(10, 5),
                                        TintColor = Color.Blue
                                    }.Row(0).Column(2).AddTapGestureRecognizer(_model.NextDay),
                                }
                            }.AddColumn(GridLength.Auto).AddColumn(GridLength.Star).AddColumn(GridLength.Auto).AddRow(GridLength.Auto).BackgroundColor(Color.White),

                            // entries
                            new CarouselView()
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
                            }
                            .ItemsSourceBinding(nameof(ITimetablePageModel.Days))
                            .CurrentItemBinding(nameof(ITimetablePageModel.CurrentDay))
                            .ItemTemplate(() => _containerHelper.Resolve<ISingleTimetablePage>())
                            .SnapPointsType(SnapPointsType.MandatorySingle)
                            .SnapPointsAlignment(SnapPointsAlignment.Center)
                        }
                    },
                    _toolbar
                }
            };
        }

        /// <summary>
        /// Async void, so the toolbar arrives after the framework call has returned; unlike the
        /// settings page, the holder is not checked again after the await.
        /// </summary>
        protected override async void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null)
            {
                // Queued on the main thread on every attach, so each time the page gains a parent
                // the model moves back to today.
                Device.BeginInvokeOnMainThread(_model.GotoToday);

                // The toolbar is requested only when the holder is empty, so later attaches reuse
                // the toolbar that is already there.
                if (!_toolbar.Children.Any())
                    _toolbar.AddChild(await _toolbarManager.GetToolbar("Planner".T()));
            }
        }
    }
}
