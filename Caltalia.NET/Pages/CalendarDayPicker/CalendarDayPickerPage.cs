/*
 * Builds a month calendar page for picking a day. It has a header bar with previous and next
 * arrows and the month name, a row of weekday names, and a grid of day cells. The page model is
 * the binding context and calls back into Refresh when its visible month changes; Refresh resizes
 * the grid and recreates every day cell. Tapping a cell stores its date in the model, reports it
 * through DateSelected and pops the page. Build adds no day cells, so only the weekday row shows
 * until the model's visible month is first set.
 */
using Caltalia.Core.Helpers;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Caltalia.XF.Views;
using System;
using Xamarin.Forms;
using static Caltalia.NET.Resx.StringExtensions;

namespace Caltalia.NET.Pages.CalendarDayPicker
{
    public class CalendarDayPickerPage : CaltaliaPage, ICalendarDayPickerPage
    {
        /// <summary>
        /// Height of each week row in the day grid.
        /// </summary>
        const int _dayHeightWidth = 50;
        /// <summary>
        /// Diameter of the selection circle; CornerRadius is half of it (20), which makes the 40 by
        /// 40 box round.
        /// </summary>
        const int _highlightWidth = 40;
        ICalendarDayPickerPageModel _model;
        ILog _log;
        Grid _grid;

        public DateTime Date
        {
            get { return _model.SelectedDate; }
            set { _model.SelectedDate = value; }
        }

        public Action<DateTime> DateSelected { get; set; }

        public CalendarDayPickerPage(ICalendarDayPickerPageModel model, IMessagingHelper messagingHelper, ILog log) : base(messagingHelper)
        {
            BindingContext = _model = model;
            _log = log;
            // Hooked up before Build creates _grid, but CalendarDayPickerPageModel only calls it
            // from its VisibleMonth setter, which runs after construction.
            _model.Refresh = Refresh;

            NavigationPage.SetHasNavigationBar(this, true);
            this.BackgroundColor(Color.White).Title("Calendar".T());

            Build();
        }

        private void Refresh()
        {
            // Row 0 holds the weekday names, so the grid needs VisibleWeeks + 1 rows. Surplus rows
            // are dropped from the end and missing ones are added at the day height.
            while (_grid.RowDefinitions.Count > _model.VisibleWeeks + 1)
                _grid.RowDefinitions.RemoveAt(_grid.RowDefinitions.Count - 1);

            while (_grid.RowDefinitions.Count < _model.VisibleWeeks + 1)
                _grid.AddRow(new GridLength(_dayHeightWidth));

            // The first seven children are the weekday labels from Build; every day cell after
            // them is discarded and rebuilt below.
            while (_grid.Children.Count > 7)
                _grid.Children.RemoveAt(7);

            DateTime date = _model.FirstVisibleDate;
            for (int r = 0; r < _model.VisibleWeeks; r++)
            {
                for (int c = 0; c < 7; c++)
                {
                    // The lambdas below capture variables, not values, and date keeps advancing,
                    // so capturing date itself would make every cell see the date past the last
                    // one.
                    DateTime thisDate = date;
                    // Selection circle, added before the label so it sits behind the text, and
                    // visible only when SelectedDate equals this cell's date.
                    _grid.AddChild(new BoxView { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = _highlightWidth, WidthRequest = _highlightWidth, CornerRadius = (_highlightWidth / 2), BackgroundColor = Color.FromRgb(53, 152, 219)}.Row(r + 1).Column(c).IsVisibleBinding("SelectedDate", new PropertyConverter<DateTime, bool>(d => d == thisDate)));
                    // Gray for days outside the visible month, white on the selected day's circle,
                    // blue for the other days of the month.
                    _grid.AddChild(new Label { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, TranslationY = -2 }.Row(r + 1).Column(c)
                        .TextColorBinding("VisibleMonth", new PropertyConverter<DateTime, Color>(d => thisDate.Month == d.Month ? _model.SelectedDate == thisDate ? Color.White : Color.FromRgb(53, 152, 219) : Color.Gray))
                        .AddTapGestureRecognizer(async () => {
                            // Setting SelectedDate also resets VisibleMonth in the model, which
                            // rebuilds the cells before the page is popped.
                            _model.SelectedDate = thisDate;
                            DateSelected?.Invoke(thisDate);
                            await Navigation.PopAsync();
                        })
                        .Text(date.Day.ToString()));

                    date = date.AddDays(1);
                }
            }
        }

        private void Build()
        {
            // The previous arrow reuses the right-arrow image rotated 180 degrees, and the
            // centered label shows the full month name of VisibleMonth.
            Content = new StackLayout().AddChild(new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0}
            .AddChild(new Grid { BackgroundColor = Color.FromRgb(238, 238, 238), HeightRequest = 40 }.AddColumn(GridLength.Auto).AddColumn(GridLength.Star).AddColumn(GridLength.Auto)
                .AddChild(new CaltaliaImage { Source = "NavRight", Rotation = 180, Margin = new Thickness(10, 5) }.Row(0).Column(0).AddTapGestureRecognizer(() => { _model.Previous(); }).TintColor(StyleExtensions.LinkTextColor))
                .AddChild(new CaltaliaImage { Source = "NavRight", Margin = new Thickness(10, 5) }.Row(0).Column(2).AddTapGestureRecognizer(() => { _model.Next(); }).TintColor(StyleExtensions.LinkTextColor))
                .AddChild(new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center }.Row(0).Column(1).TextBinding("VisibleMonth", new PropertyConverter<DateTime, string>(d => d.ToString("MMMM"))).SetStyle(CaltaliaStyle.PrimaryTextCentered)))
            .AddChild(new BoxView { BackgroundColor = Color.FromRgb(185, 188, 202), HeightRequest = 1})
            .AddChild(_grid = new Grid { HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(0, 10, 0, 0) }
                .AddColumn(GridLength.Star).AddColumn(GridLength.Star).AddColumn(GridLength.Star).AddColumn(GridLength.Star).AddColumn(GridLength.Star).AddColumn(GridLength.Star).AddColumn(GridLength.Star).AddRow(GridLength.Auto)
                .AddChild(DayName(0)).AddChild(DayName(1)).AddChild(DayName(2)).AddChild(DayName(3)).AddChild(DayName(4)).AddChild(DayName(5)).AddChild(DayName(6))));
        }

        /// <summary>
        /// FirstVisibleDate starts on the culture's first day of the week, so adding the column
        /// offset and formatting as "ddd" gives abbreviated weekday names in the culture's order.
        /// </summary>
        private View DayName(int day)
        {
            return new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center }.Row(0).Column(day)
                .TextBinding("FirstVisibleDate", new PropertyConverter<DateTime, string>(d => d.AddDays(day).ToString("ddd")));
        }
    }
}
