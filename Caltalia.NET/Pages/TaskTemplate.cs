/*
 * Builds the list-cell layout for one task item in Xamarin.Forms: a header row with source icon
 * and title, subtitle lines for class, setter and due date, then a stack of coloured status
 * badges. Each badge is a separate view whose visibility comes from a binding on the task, so
 * every cell holds all badge rows and the bound item decides which of them show. The Overdue,
 * Done, Marked and Excused badges each follow one flag property. Due Today and To Do work out
 * their visibility from several task fields and the current date. Helper methods return new view
 * instances on every call.
 */
using System;
using Caltalia.NET.Helpers;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.XF.Builders;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Views;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    /// <summary>
    /// Item template for task lists; the bound item becomes the BindingContext that every binding
    /// path below resolves against.
    /// </summary>
    public class TaskTemplate : DataTemplate
    {
        /// <summary>
        /// The factory lambda runs for each cell the list creates, so every cell gets its own fresh
        /// view tree from GetTemplate instead of sharing one.
        /// </summary>
        public TaskTemplate() : base(() => new CaltaliaViewCell {View = GetTemplate()}) { }

        /// <summary>
        /// The badge methods are added in a fixed order, so when more than one condition holds at
        /// once the badges stack vertically in that order.
        /// </summary>
        public static View GetTemplate()
        {
            // The source icons compare the bound "Source" string exactly: "GC" shows the first
            // image, "MS" shows the second, and either value also shows the arrow; any other value
            // hides all three. The due-date line is hidden when DueDate is null and otherwise
            // shows an abbreviated day name followed by dd/MM/yyyy.
            return new StackLayout().Margin(20, 10).Spacing(4).AddChild(new StackLayout().Orientation(StackOrientation.Horizontal).AddChild(
            new Image().IsVisibleBinding("Source", new PropertyConverter<string, bool>(s => s.Equals("GC"))).Source("GCTask.png"),
            new Image().IsVisibleBinding("Source", new PropertyConverter<string, bool>(s => s.Equals("MS"))).Source("MSTask.png"),
            new Image().IsVisibleBinding("Source", new PropertyConverter<string, bool>(s => s.Equals("GC") || s.Equals("MS"))).Source("RightArrowIcon.png"),
            new Label().LineHeight(1.2).HorizontalTextAlignment(TextAlignment.Start).HorizontalOptions(LayoutOptions.Start).TextBinding("DisplayTitle")),
            new Label().HorizontalOptions(LayoutOptions.Start).SetStyle(CaltaliaStyle.SubTitle).TextBinding("Class"),
            new Label().HorizontalOptions(LayoutOptions.Start).SetStyle(CaltaliaStyle.SubTitle).TextBinding("SetterName", new PropertyConverter<string, string>(s => string.Format("Set by {0}".T(), s))),
            new Label().HorizontalOptions(LayoutOptions.Start).SetStyle(CaltaliaStyle.SubTitle).TextBinding("DueDate", new PropertyConverter<DateTime?, string>(d => string.Format("Due {0}".T(), d?.ToString("ddd dd/MM/yyyy")))).IsVisibleBinding("DueDate", new PropertyConverter<DateTime?, bool>(d => d.HasValue)),
            GetOverdue(),
            GetDone(),
            GetMarked(),
            GetExcused(),
            GetDueToday(),
            GetTodo());
        }

        /// <summary>
        /// Shown for tasks flagged CompleteNotMarked: an attachment badge when a file was received,
        /// a green DONE badge with a tick, and the MarkedAsDoneBy text.
        /// </summary>
        static View GetDone()
        {
            return new StackLayout().Orientation(StackOrientation.Horizontal).Margin(0, 6, 0, 0)
                .IsVisibleBinding("CompleteNotMarked").AddChild(
            GetAttachment(),

            new CircleBuilder(20).VerticalOptions(LayoutOptions.CenterAndExpand).Color(Color.Green).Content(new StackLayout().Orientation(StackOrientation.Horizontal).Margin(4,0).AddChild(GetTick(),
                new Label().Text("DONE".T()).VerticalOptions(LayoutOptions.Center).SetStyle(CaltaliaStyleModifier.Align).TranslationY(DeviceHelper.On(2, -1, -1)))).Build(),

            new Label().TextBinding("MarkedAsDoneBy").VerticalOptions(LayoutOptions.CenterAndExpand).Margin(4,0).SetStyle(CaltaliaStyle.Description));
        }

        /// <summary>
        /// Shown while Overdue is true; the dark red badge is followed by the StudentToResubmit
        /// text, which appears only when ResubmissionRequested is also true.
        /// </summary>
        static View GetOverdue()
        {
            return new StackLayout().Orientation(StackOrientation.Horizontal).Margin(0, 6, 0, 0)
                .IsVisibleBinding("Overdue").AddChild(

            new CircleBuilder(20).Color(Color.FromRgb(153,0,0)).Margin(0, 6, 0, 0).Content(
                new Label().Text("OVERDUE".T()).VerticalOptions(LayoutOptions.CenterAndExpand).Margin(4, 0).SetStyle(CaltaliaStyleModifier.Align).TranslationY(DeviceHelper.On(2, -1, -1))).Build(),

                new Label().TextBinding("StudentToResubmit").VerticalOptions(LayoutOptions.CenterAndExpand).Margin(4, 0).SetStyle(CaltaliaStyle.Description).IsVisibleBinding("ResubmissionRequested"));
        }

        /// <summary>
        /// Two rows, visible only when Marked is true: the MARKED badge row with attachment and
        /// MarkedText, then up to three grey circles. The grade circle needs a non-empty MarkGrade,
        /// while the out-of and percent circles both depend on MarkMark having a value, so those
        /// two appear or hide together.
        /// </summary>
        static View GetMarked()
        {
            return new StackLayout().Margin(0, 0, 20, 0).IsVisibleBinding("Marked").AddChild(

                new StackLayout().Orientation(StackOrientation.Horizontal).AddChild(GetAttachment(),
                    new CircleBuilder(20).VerticalOptions(LayoutOptions.CenterAndExpand).Color(Color.Green).Content(new StackLayout().Orientation(StackOrientation.Horizontal).Margin(4,0).AddChild(GetTick(),
                        new Label().Text("MARKED".T()).SetStyle(CaltaliaStyleModifier.Align).TranslationY(DeviceHelper.On(2, -1, -1)).VerticalOptions(LayoutOptions.Center))).Build(),

                new Label().TextBinding("MarkedText").VerticalOptions(LayoutOptions.CenterAndExpand)),

                new StackLayout().Orientation(StackOrientation.Horizontal).AddChild(
                    new CircleBuilder(30).IsVisibleBinding("MarkGrade", new PropertyConverter<string, bool>(grade => !string.IsNullOrEmpty(grade))).Color(Color.LightGray).Content(new Label().TextBinding("MarkGrade").Margin(3).TranslationY(DeviceHelper.On(2,0,-2)).VerticalOptions(LayoutOptions.CenterAndExpand).HorizontalOptions(LayoutOptions.CenterAndExpand)).Build(),

                    new CircleBuilder(30).IsVisibleBinding("MarkMark", new PropertyConverter<double?, bool>(mark => mark.HasValue)).Color(Color.LightGray).Content(new Label().TextBinding("MarkOutOfText").Margin(3).TranslationY(DeviceHelper.On(2,0,-2)).VerticalOptions(LayoutOptions.CenterAndExpand).HorizontalOptions(LayoutOptions.CenterAndExpand)).Build(),

                    new CircleBuilder(30).IsVisibleBinding("MarkMark", new PropertyConverter<double?, bool>(mark => mark.HasValue)).Color(Color.LightGray).Content(new Label().TextBinding("MarkPercent").Margin(3).TranslationY(DeviceHelper.On(2, 0, -2)).VerticalOptions(LayoutOptions.CenterAndExpand).HorizontalOptions(LayoutOptions.CenterAndExpand)).Build()));
        }

        /// <summary>
        /// Blue DUE TODAY badge for tasks that are neither complete nor awaiting marking and whose
        /// due date equals today.
        /// </summary>
        static View GetDueToday()
        {
            return new StackLayout().Orientation(StackOrientation.Horizontal).Margin(0, 6, 0, 0)
                .IsVisibleBinding(".", new PropertyConverter<object, bool>(obj =>
                {
                    // Binding to "." hands the converter the whole bound item, so it can weigh
                    // several properties at once; anything that is not a TaskModel, including
                    // null, hides the row.
                    if (!(obj is TaskModel task))
                        return false;
                    if (task.Complete || task.CompleteNotMarked) return false;
                    var d = task.DueDate;
                    // DateTime.Now.Date is today at midnight, and the equality below compares full
                    // DateTime values including time of day, so only a DueDate stored at exactly
                    // midnight today matches; a due date of today at 15:00 fails here and shows To
                    // Do instead.
                    var n = DateTime.Now.Date;
                    if (!d.HasValue)
                        return false;
                    return d.GetValueOrDefault() == n;
                })).AddChild(
            new CircleBuilder(20).Color(Color.FromRgb(97, 151, 237)).Margin(0, 6, 0, 0).Content(
                new Label().Text("DUE TODAY".T()).VerticalOptions(LayoutOptions.Center).Margin(4, 0).SetStyle(CaltaliaStyleModifier.Align).TranslationY(DeviceHelper.On(2, -1, -1))).Build(),

            new Label().TextBinding("StudentToResubmit").VerticalOptions(LayoutOptions.CenterAndExpand).Margin(4, 0).SetStyle(CaltaliaStyle.Description).IsVisibleBinding("ResubmissionRequested"));
        }

        /// <summary>
        /// To Do badge, orange with a ↻ mark when a resubmission was requested and blue otherwise;
        /// the StudentToResubmit text also appears only in that case.
        /// </summary>
        static View GetTodo()
        {
            return new StackLayout().Orientation(StackOrientation.Horizontal).Margin(0, 6, 0, 0)
                .IsVisibleBinding(".", new PropertyConverter<object, bool>(obj =>
                {
                    if (!(obj is TaskModel task))
                        return false;
                    // Complete, awaiting-marking and marked tasks never show To Do.
                    if (task.Complete || task.CompleteNotMarked || task.Marked) return false;
                    var d = task.DueDate;
                    // Once a task is neither finished nor marked, having no due date at all counts
                    // as to do.
                    if (!d.HasValue)
                        return true;
                    d = task.DueDate;
                    var n = DateTime.Now.Date;
                    if (!d.HasValue)
                        return false;
                    // Strictly later than today's midnight: a task due tomorrow gives true, one
                    // due at midnight today gives false because GetDueToday shows it, and any
                    // earlier date gives false.
                    return d.GetValueOrDefault() > n;
                })).AddChild(
            new CircleBuilder(20).BackgroundColorBinding("ResubmissionRequested", new PropertyConverter<bool, Color>(
                b => b ? Color.FromRgb(246, 168, 50) : Color.FromRgb(97, 151, 237))).Margin(0,6,0,0).Content(
                new StackLayout().Orientation(StackOrientation.Horizontal).Margin(4, 0).Spacing(1).AddChild(
                    new Label().TextColor(Color.White).Text("↻").VerticalOptions(LayoutOptions.Center).IsVisibleBinding("ResubmissionRequested"),
                    new Label().Text("TO DO".T()).VerticalOptions(LayoutOptions.Center).SetStyle(CaltaliaStyleModifier.Align).TranslationY(DeviceHelper.On(2, -1, -1)))).Build(),

            new Label().TextBinding("StudentToResubmit").VerticalOptions(LayoutOptions.CenterAndExpand).Margin(4, 0).SetStyle(CaltaliaStyle.Description).IsVisibleBinding("ResubmissionRequested"));
        }

        /// <summary>
        /// Grey EXCUSED badge with a tick, returned as a single circle view that is visible when
        /// Excused is true.
        /// </summary>
        static View GetExcused()
        {
            return new CircleBuilder(20).IsVisibleBinding("Excused").VerticalOptions(LayoutOptions.CenterAndExpand).Color(Color.Gray)
                .Margin(0, 6, 0, 0).Content(new StackLayout().Margin(4, 0).Orientation(StackOrientation.Horizontal).AddChild(
                GetTick(), new Label().Text("EXCUSED".T()).VerticalOptions(LayoutOptions.Center).SetStyle(CaltaliaStyleModifier.Align).TranslationY(DeviceHelper.On(2, -1, -1))
                 )).Build();
        }

        /// <summary>
        /// Green circle holding a white-tinted attachment icon, visible when FileReceived is true.
        /// A Xamarin.Forms view can have only one parent, so GetDone and GetMarked each call this
        /// to get their own instance.
        /// </summary>
        static View GetAttachment()
        {
            return new CircleBuilder(20).IsVisibleBinding("FileReceived").VerticalOptions(LayoutOptions.CenterAndExpand).Color(Color.Green).Content(new CaltaliaImage().Margin(2, 4)
                .Source("AttachmentIcon.png").TintColor(Color.White)).Build();
        }

        /// <summary>
        /// Draws the tick from a bold white "L": RotationY(180) mirrors it and Rotation turns it by
        /// 45 degrees, using +45 on UWP and -45 on other platforms.
        /// </summary>
        static View GetTick()
        {
            return new Label().Text("L").TextColor(Color.White).VerticalOptions(LayoutOptions.Center).FontAttributes(FontAttributes.Bold).RotationY(180).Rotation(Device.RuntimePlatform == Device.UWP? 45 : -45).TranslationY(DeviceHelper.On(0,-2,-2));
        }
    }
}
