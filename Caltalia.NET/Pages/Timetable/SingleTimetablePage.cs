/*
 * Shows one day's timetable as a view whose content is rebuilt each time the bound model's Date
 * changes. The constructor lays out two alternatives, an empty-day picture and a scrolling frame,
 * and the model's IsDayEmpty decides which one is visible. The frame's content binding on Date
 * calls GetContent. GetContent first awaits the model's LoadAsync, then builds headers, task rows
 * and lesson cards from the model's DueToday, SetToday and Timetable lists. The model raises Date
 * again after a "TimetableUpdated" reload, so such a message also produces a fresh layout and
 * another full load.
 */
using Autofac;
using Caltalia.Core.Helpers;
using Caltalia.XF.Extensions;
using Caltalia.XF.Pages;
using Caltalia.XF.ViewModels;
using Caltalia.XF.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;

using static Caltalia.NET.Resx.StringExtensions;

using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.ViewModels.Timetable;
using Caltalia.XF.Builders;
using Caltalia.XF.Helpers;
using System.Linq.Expressions;
using static Caltalia.XF.Extensions.StyleExtensions;

namespace Caltalia.NET.Pages.Timetable
{
  /// <summary>
  /// A ContentView that keeps no state of its own besides Log and reads everything from its
  /// BindingContext.
  /// </summary>
  public class SingleTimetablePage : ContentView, ISingleTimetablePage
  {
    public ILog Log { get; set; }

    /// <summary>
    /// Null whenever BindingContext is unset or is of another type, in which case GetContent builds
    /// nothing.
    /// </summary>
    private SingleTimetablePageModel Model
    {
      get { return BindingContext as SingleTimetablePageModel; }
    }

    public SingleTimetablePage()
    {
      this.Build();
    }

    private void Build()
    {
      // Both children always exist, but only one is visible, because the scroll view's binding
      // inverts the same IsDayEmpty value that shows the empty-day stack.
      this.Content = new StackLayout()
        .AddChild(new StackLayout()
          .IsVisibleBinding(nameof(Model.IsDayEmpty))
          .Margin(20, 40, 20, 0)
          .AddChild(new Image()
            .HorizontalOptions(LayoutOptions.CenterAndExpand)
            .Source("EmptyTimetable.png"))
          .AddChild(new Label()
            .VerticalOptions(LayoutOptions.CenterAndExpand)
            .Margin(20)
            .HorizontalTextAlignment(TextAlignment.Center)
            .Text("For today, there are no tasks due or set, and nothing in the timetable.")))
        .AddChild(new ScrollView()
          .IsVisibleBinding(nameof(Model.IsDayEmpty), converter: new PropertyConverter<bool, bool>(b => !b))
          .Content(new Frame()
            .BackgroundColor(Color.Transparent)
            .ContentBinding(nameof(Model.Date), converter: new PropertyConverter<DateTime, View>(date =>
            {
              // The converter must return a View synchronously, so it returns a holder at once;
              // GetContent runs on the main thread without blocking it and fills the holder once
              // the model has loaded and the layout is built.
              var holder = new ContentView();
              Device.BeginInvokeOnMainThread(async () => 
              {
                holder.Content = await GetContent(date);
              });
              return holder;
            }))
          )
        );
    }

    /// <summary>
    /// Builds the content for a certain date
    /// </summary>
    /// <param name="date">The date which the content should be built for</param>
    /// <returns>The built <see cref="View"/></returns>
    private async Task<View> GetContent(DateTime date)
    {
      // Log must be assigned before content is built, because it is used here ahead of the Model
      // check.
      Log.I($"Date: {date.ToString("u")}, model: {Model}");
      if (Model == null)
      {
        // A null result leaves the holder returned by the Date converter empty.
        return null;
      }

      // Loading first ensures the lists read below hold this date's data. Every rebuild reloads,
      // including the one caused by the model raising Date after a "TimetableUpdated" message.
      await Model.LoadAsync();

      StackLayout root = new StackLayout()
        .VerticalOptions(LayoutOptions.FillAndExpand)
        .HorizontalOptions(LayoutOptions.FillAndExpand)
        .Padding(10)
        .Spacing(15);

      // These are kept in locals so the task rows can be added after the headers are in place. The
      // visibility bindings below decide whether each list or its "no tasks" label shows.
      StackLayout dueToday = null;
      StackLayout setToday = null;

      // In each section the "no tasks" label and the task list bind to the same list with opposite
      // conversions, so exactly one of them is visible.
      root
        .AddChild(new StackLayout()
          .Spacing(4)
          .AddChild(new Label()
            .Text("Tasks due today".T()))
          .AddChild(new Label()
            .IsVisibleBinding(nameof(Model.DueToday), converter: new PropertyConverter<List<TaskModel>, bool>(t => { return !t.Any(); }))
            .SetStyle(CaltaliaStyle.SubHeading)
            .Text("No tasks due today".T()))
        )
        .AddChild(dueToday = new StackLayout()
          .IsVisibleBinding(nameof(Model.DueToday), converter: new PropertyConverter<List<TaskModel>, bool>(t => { return t.Any(); }))
          .BackgroundColor(Color.White)
          .Spacing(0))
        .AddChild(new StackLayout()
          .Spacing(4)
          .AddChild(new Label()
            .Text("Tasks set today".T()))
          .AddChild(new Label()
            .IsVisibleBinding(nameof(Model.SetToday), converter: new PropertyConverter<List<TaskModel>, bool>(t => { return !t.Any(); }))
            .SetStyle(CaltaliaStyle.SubHeading)
            .Text("No tasks set today".T()))
        )
        .AddChild(setToday = new StackLayout()
          .IsVisibleBinding(nameof(Model.SetToday), converter: new PropertyConverter<List<TaskModel>, bool>(t => { return t.Any(); }))
          .BackgroundColor(Color.White)
          .Spacing(0))
        .AddChild(new Label()
          .Text("Lessons today".T()))
        ;

      // Dividers go only between rows, because no divider follows the element that is the list's
      // last, so three tasks give task, line, task, line, task.
      foreach (var taskdue in Model.DueToday) 
      {
        View item = TaskTemplate.GetTemplate();
        item.BindingContext = taskdue;

        dueToday.AddChild(item);

        if (taskdue != Model.DueToday.Last())
        {
          dueToday.AddChild(new BoxView()
            .HeightRequest(1)
            .BackgroundColor(Color.FromHex("#ccd1da")));
        }
      }

      // Uses the same row-and-divider pattern as the due list, filling the set-today section.
      foreach (var taskset in Model.SetToday)
      {
        View item = TaskTemplate.GetTemplate();
        item.BindingContext = taskset;

        setToday.AddChild(item);

        if (taskset != Model.SetToday.Last())
        {
          setToday.AddChild(new BoxView()
            .HeightRequest(1)
            .BackgroundColor(Color.FromHex("#ccd1da")));
        }
      }

      // No lesson can start after MaxValue, so no gap row appears before the first lesson; after
      // that, lastEnd holds the previous lesson's end.
      DateTime lastEnd = DateTime.MaxValue;
      foreach (ClassModel c in Model.Timetable)
      {
        // A gap row is added only when a lesson starts strictly after the previous one ended, in
        // the order Model.Timetable lists them. For a lesson ending at 10:00 followed by one
        // starting at 11:00, the row reads "10:00 - 11:00" in the current culture's short time
        // format, while touching or overlapping lessons add no row.
        if (c.Start > lastEnd)
        {
          string pattern = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

          root.AddChild(new StackLayout()
            .Padding(vertical: 20, horizontal: 20)
            .Spacing(2)
            .AddChild(new Label()
              .SetStyle(CaltaliaStyle.SubHeading)
              .Text("No lesson in the timetable".T()))
            .AddChild(new Label()
              .SetStyle(CaltaliaStyle.SubHeading)
              .Text(lastEnd.ToString(pattern) + " - " + c.Start.ToString(pattern)))
         );
        }

        // Each card's grid takes the ClassModel as its binding context, so the colour strip in the
        // narrow first column and the subject, time, chair person and location labels all read
        // from that lesson.
        View item = new CardBuilder().Content(new Grid()
           .BindingContext(c)
           .AddColumn(new GridLength(10))
           .AddColumn(GridLength.Star)
           .AddChild(new BoxView()
             .Row(0)
             .Column(0)
             .HorizontalOptions(LayoutOptions.FillAndExpand)
             .VerticalOptions(LayoutOptions.FillAndExpand)
             .BackgroundColorBinding(nameof(ClassModel.Color)))
           .AddChild(new StackLayout()
             .Spacing(0)
             .Row(0)
             .Column(1)
             .Padding(horizontal: 20, vertical: 5)
             .AddChild(new Label()
               .TextBinding(nameof(ClassModel.Subject)))
             .AddChild(new Label()
               .SetStyle(CaltaliaStyle.SubHeading)
               .TextBinding(nameof(ClassModel.Time)))
             .AddChild(new Label()
               .SetStyle(CaltaliaStyle.SubHeading)
               .TextBinding(nameof(ClassModel.ChairPerson)))
             .AddChild(new Label()
               .SetStyle(CaltaliaStyle.SubHeading)
               .TextBinding(nameof(ClassModel.Location)))
             ))
         .Build();

        root.AddChild(item);

        lastEnd = c.End;
      }

      // The holder created in Build receives this layout as its content.
      return root;
    }
  }
}
