/*
 * Renders a task's activity feed as a list of cards, one card per event, picking a card layout
 * from each event's type string. Each layout is built once in Load as a DataTemplate whose factory
 * builds a fresh card view for every cell, with bindings and BindingContextChanged handlers that
 * fill the card from a TaskResponseModel. Several layouts share helpers: a header pairing a bound
 * title with a relative time stamp, a description label whose http/https links become tappable
 * spans, mark circles, and a rubric grid that is rebuilt whenever its model changes. The rubric
 * grid is reused at a larger size on a pushed page that opens when the small preview is tapped.
 * StudentName, BaseUrl and ViewDescription are read only when a cell is bound or tapped, not when
 * the templates are built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Caltalia.Core.Builders;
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
    /// Chooses a card template from TaskResponseModel.EventType for a list that binds these models.
    /// Load must run before the first selection, because the template fields stay null until then.
    /// </summary>
    public class TaskResponseCellSelector : DataTemplateSelector
    {
        /// <summary>
        /// One cached template per known event type, each set by its matching Create method. Each
        /// template's factory builds fresh views for every cell, so the cells never share these
        /// views.
        /// </summary>
        private DataTemplate _revertTaskTemplate;
        private DataTemplate _setTaskTemplate;
        private DataTemplate _taskEditedTemplate;
        private DataTemplate _markAsDoneTemplate;
        private DataTemplate _markAndGradeTemplate;
        private DataTemplate _addFileTemplate;
        private DataTemplate _archiveTaskTemplate;
        private DataTemplate _unarchiveTaskTemplate;
        private DataTemplate _excusedTemplate;
        private DataTemplate _unexcusedTemplate;
        private DataTemplate _requestResubmissionTemplate;
        private DataTemplate _sentReminderTemplate;
        private DataTemplate _confirmTaskIsCompleteTemplate;
        private DataTemplate _commentTemplate;
        /// <summary>
        /// Frame colour behind every card, including the fallback card. The template lambdas
        /// capture this field and read it each time they build a cell.
        /// </summary>
        private Color _backgroundColor;

        /// <summary>
        /// Passed as the {1} argument to every author header, so formats like "{0} excused {1}."
        /// name the student. It is read when a header converts, so it should be set before the
        /// cells bind.
        /// </summary>
        public string StudentName { get; set; }
        /// <summary>
        /// Tap action for the "Complete the Question" box in the set-task card. It is captured when
        /// that box is built, so it must be set before Load.
        /// </summary>
        public Action ViewDescription { get; set; }
        /// <summary>
        /// Base URL for the simple HTML description, letting relative links and images in that HTML
        /// resolve against it.
        /// </summary>
        public string BaseUrl { get; set; }

        public TaskResponseCellSelector(Color backgroundColor)
        {
            _backgroundColor = backgroundColor;
        }

        /// <summary>
        /// Fills all fourteen template fields so OnSelectTemplate can return a cached template for
        /// each known event type. Calling it again replaces the cached templates.
        /// </summary>
        public void Load()
        {
            CreateRevertTaskTemplate();
            CreateSetTaskTemplate();
            CreateEditedTaskTemplate();
            CreateMarkAndGradeTemplate();
            CreateMarkAsDoneTemplate();
            CreateAddFileTemplate();
            CreateArchivedTaskTemplate();
            CreateUnarchivedTaskTemplate();
            CreateExcusedTemplate();
            CreateUnexcusedTemplate();
            CreateRequestResubmissionTemplate();
            CreateSentReminderTemplate();
            CreateConfirmTaskIsCompleteTemplate();
            CreateCommentTemplate();
        }

        /// <summary>
        /// Maps the event type string to its cached template with exact, case-sensitive matches.
        /// Any other value falls through to a template built on the spot.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var task = item as TaskResponseModel;
            switch (task.EventType)
            {
                case "revert-task-to-to-do":
                    return _revertTaskTemplate;
                case "set-task":
                    return _setTaskTemplate;
                case "edit-task":
                    return _taskEditedTemplate;
                case "mark-as-done":
                    return _markAsDoneTemplate;
                case "mark-and-grade":
                    return _markAndGradeTemplate;
                case "add-file":
                    return _addFileTemplate;
                case "archive-task":
                    return _archiveTaskTemplate;
                case "unarchive-task":
                    return _unarchiveTaskTemplate;
                case "confirm-student-is-excused":
                    return _excusedTemplate;
                case "confirm-student-is-unexcused":
                    return _unexcusedTemplate;
                case "request-resubmission":
                    return _requestResubmissionTemplate;
                case "send-reminder":
                    return _sentReminderTemplate;
                case "confirm-task-is-complete":
                    return _confirmTaskIsCompleteTemplate;
                case "comment":
                    return _commentTemplate;
                // The fallback card binds its header title to EventType, so the raw event type
                // text is shown next to the time stamp. A new DataTemplate is built on every such
                // call rather than cached.
                default:
                    //incase we have a new event added - fallback to general response
                    return new DataTemplate(() => new CaltaliaViewCell
                    {
                        View = new Frame {BackgroundColor = _backgroundColor}
                            .Padding(10, 5)
                            .Content(new CardBuilder()
                                .Padding(10)
                                .Content(new StackLayout().AddChild(GetHeader("EventType"))).Build())
                    });
            }
        }

        #region Templates
        /// <summary>
        /// The set-task card stacks a header ("{0} set a task:"), the task title, and the due date
        /// in full weekday, day and full month-name format. Below those come the rubric preview and
        /// the description boxes, then the file and page attachments. Only the visibility rules of
        /// the four description boxes decide which ones show for a given model.
        /// </summary>
        private void CreateSetTaskTemplate()
        {
            _setTaskTemplate = new DataTemplate(() =>
               new CaltaliaViewCell
               {
                   View = new Frame { BackgroundColor = _backgroundColor }
                       .Padding(10, 5)
                       .Content(new CardBuilder()
                           .Padding(10)
                           .Content(new StackLayout()
                               .AddChild(GetHeader("AuthorName", new PropertyConverter<string, string>(s => string.Format("{0} set a task:".T(), s))))
                               .AddChild(new Label().TextBinding("TaskTitle"))
                               .AddChild(new StackLayout().Orientation(StackOrientation.Horizontal)
                                   .AddChild(new Label().SetStyle(CaltaliaStyle.CaptionLabel).Text("Due:".T()))
                                   .AddChild(new Label().SetStyle(CaltaliaStyle.CaptionLabel).TextBinding("DueDate", 
                                       new PropertyConverter<DateTime, string>(d=>d.ToString("dddd d MMMM")))))
                               .AddChild(new Label().SetStyle(CaltaliaStyle.CaptionLabel).Text("Assessment Type:".T()))
                               .AddChild(BuildRubric())
                               .AddChild(NoDescription())
                               .AddChild(CompleteTheQuestion())
                               .AddChild(NotSimpleHtml())
                               .AddChild(SimpleHtml())
                               .AddChild(FileAttachments())
                               .AddChild(PageAttachments())
                           )
                           .Build()
                       )
               }
           );
        }

        /// <summary>
        /// Shown only when the model has no description. The binding's converter inverts
        /// HasDescription.
        /// </summary>
        private View NoDescription()
        {
            return new Frame { BorderColor = Color.LightGray }
                .IsVisibleBinding("HasDescription", new PropertyConverter<bool, bool>(b=>!b))
                .Content(new Label().Margin(10).Text("No Description".T()));
        }
        /// <summary>
        /// Shown whenever the description contains questions, whatever the HTML flags say. Tapping
        /// its label runs ViewDescription as it was when this view was built.
        /// </summary>
        private View CompleteTheQuestion()
        {
            return new Frame { BorderColor = Color.LightGray }
                .IsVisibleBinding("TaskDescriptionContainsQuestions")
                .Content(new Label().Margin(10).Text("Complete the Question".T()).AddTapGestureRecognizer(ViewDescription).SetStyle(default(CaltaliaStyleModifier)));
        }
        /// <summary>
        /// Binds to the whole model ("."), because the decision needs three properties at once. It
        /// shows when there is a description, no questions, and the description is not flagged
        /// simple.
        /// </summary>
        private View NotSimpleHtml()
        {
            return new Frame { BorderColor = Color.LightGray }
                .IsVisibleBinding(".", new PropertyConverter<object, bool>(s =>
                {
                    // A null or non-model context hides the box, so unbound or recycled cells show
                    // nothing here.
                    var task = s as TaskResponseModel;
                    if (task == null) return false;
                    // These checks keep this box exclusive with SimpleHtml and
                    // CompleteTheQuestion. SimpleHtml needs the simple flag set, and
                    // CompleteTheQuestion takes over whenever questions exist.
                    if (!task.HasDescription) return false;
                    if (task.TaskDescriptionContainsQuestions) return false;
                    return !task.TaskSimpleDescription;
                }))
                .Content(new CaltaliaAutoWebView()
                    .Margin(1).HeightRequest(40)
                    .SourceBinding("TaskDescriptionPageUrl", new PropertyConverter<string,string>(s => s + HttpUtility.UrlEncode("&Analytics.Pendo=0"))));
        }
        /// <summary>
        /// Renders the description HTML inline, for simple descriptions with non-empty HTML. The
        /// HTML is wrapped by CreateHTML, and BaseUrl is used for relative references. The web view
        /// asks for 300 units of height on UWP and 30 elsewhere.
        /// </summary>
        private View SimpleHtml()
        {
            return new Frame { BorderColor = Color.LightGray }
                .IsVisibleBinding(".", new PropertyConverter<object, bool>(s =>
                {
                    var task = s as TaskResponseModel;
                    if (task == null) return false;
                    if (!task.HasDescription) return false;
                    if (task.TaskDescriptionContainsQuestions) return false;
                    // A simple description with empty HTML shows neither this box nor
                    // NotSimpleHtml, so no description box appears at all.
                    return task.TaskSimpleDescription && !string.IsNullOrEmpty(task.TaskDescriptionHtml);
                }))
                .Content(new Grid()
                    .AddColumn(GridLength.Star)
                    .AddRow(GridLength.Auto)
                    .AddChild(new CaltaliaAutoWebView().SourceBinding("TaskDescriptionHtml", 
                        new PropertyConverter<string, WebViewSource>(s => 
                            new HtmlWebViewSource { Html = CreateHTML(s), BaseUrl = BaseUrl }))
                        .Margin(1)
                        .HeightRequest(Device.RuntimePlatform == Device.UWP ? 300 : 30)
                        .VerticalOptions(LayoutOptions.FillAndExpand)
                        .Column(0).Row(0)));
        }

        /// <summary>
        /// Lists the task's file attachments, each with a download state. The visibility binding
        /// only shows or hides the stack, and the rows are built in the BindingContextChanged
        /// handler from the model bound at that moment.
        /// </summary>
        private View FileAttachments()
        {
            var stack = new StackLayout().IsVisibleBinding(".", new PropertyConverter<object, bool>(s =>
            {
                var task = s as TaskResponseModel;
                if (task == null) return false;
                return task.FileAttachments.Any();
            }));

            // Runs on each rebind, including when a list cell is recycled for another model. The
            // model's attachments at that moment decide the rows.
            stack.BindingContextChanged += (s,e) =>
            {
                var model = stack.BindingContext as TaskResponseModel;
                if (model == null) return;

                // Clearing first stops rows from a previous model piling up when the cell is
                // rebound.
                stack.Children.Clear();
                foreach (var file in model.FileAttachments)
                {
                    // The local file name joins the task id, the attachment's value and its key
                    // with hyphens. For example, task 12 with value 7 and key "notes.pdf" gives
                    // "12-7-notes.pdf". This same name is used for the existence check, the
                    // download and the open call.
                    var filename = $"{model.TaskId}-{file.Value}-{file.Key}";

                    // The download starts while the row is being built, and only when no file by
                    // that name exists yet. Rebinding the cell checks again.
                    if (!model.AttachmentExists(filename))
                        model.DownloadAttachment(model.TaskId, file.Value, file.Key);
                    // Each row shows the file key as a tappable name, plus either "Downloaded" or
                    // a spinner with "Downloading". Both indicators bind to FileAttachments only
                    // to get a refresh trigger: their converters ignore the bound value and ask
                    // AttachmentExists, so they re-evaluate whenever FileAttachments raises a
                    // change.
                    stack.AddChild(new Frame { BorderColor = Color.LightGray }
                        .Content(new StackLayout()
                            .AddChild(new StackLayout().Orientation(StackOrientation.Horizontal).Margin(10)
                                .AddChild(new Label().Text(file.Key).AddTapGestureRecognizer(() => model.OpenFile(filename, file.Key))
                                    .SetStyle(default(CaltaliaStyleModifier)))
                                .AddChild(new Label().Text("Downloaded".T()).TextColor(Color.Green).SetStyle(CaltaliaStyle.CaptionLabel).HorizontalOptions(LayoutOptions.EndAndExpand)
                                    .IsVisibleBinding("FileAttachments", new PropertyConverter<object,bool>(a => model.AttachmentExists(filename)))) // We use this binding so if the user goes to the file directory and deletes it, it's reloaded
                                )
                            .AddChild(new StackLayout().Orientation(StackOrientation.Horizontal).HorizontalOptions(LayoutOptions.EndAndExpand)
                                .IsVisibleBinding("FileAttachments", new PropertyConverter<object, bool>(a => !model.AttachmentExists(filename)))
                                .AddChild(new ActivityIndicator().WidthRequest(30).HorizontalOptions(LayoutOptions.EndAndExpand).VerticalOptions(LayoutOptions.Center).IsRunning(true))
                                .AddChild(new Label().Text("Downloading".T()).SetStyle(CaltaliaStyle.CaptionLabel).VerticalOptions(LayoutOptions.Center).HorizontalOptions(LayoutOptions.EndAndExpand))))
                    );
                }
            };
            return stack;
        }

        /// <summary>
        /// Lists linked pages, showing each Value as a tappable label. Like FileAttachments, its
        /// rows are rebuilt from the model on every binding-context change.
        /// </summary>
        private View PageAttachments()
        {
            var stack = new StackLayout().IsVisibleBinding(".", new PropertyConverter<object, bool>(s =>
            {
                var task = s as TaskResponseModel;
                if (task == null) return false;
                return task.PageAttachments.Any();
            }));
            stack.BindingContextChanged += (s, e) =>
            {
                var model = stack.BindingContext as TaskResponseModel;
                if (model == null) return;
                
                // Clearing first keeps a recycled cell from keeping the previous model's page
                // rows.
                stack.Children.Clear();
                foreach (var page in model.PageAttachments)
                {
                    stack.AddChild(new Frame { BorderColor = Color.LightGray }
                        .Content(new Label().Margin(10)
                            .Text(page.Value)
                            .SetStyle(default(CaltaliaStyleModifier))
                            .AddTapGestureRecognizer(async () =>
                            {
                                // The model is given the main page's navigation just before
                                // OpenPage, which gets both the key and the displayed value. The
                                // navigation is looked up at tap time, not when the row is built.
                                model.Navigation = Application.Current.MainPage.Navigation;
                                await model.OpenPage(page.Key, page.Value);
                            })));
                }
            };
            return stack;
        }

        /// <summary>
        /// Builds the small rubric preview: a title, then a framed, scaled-down grid in a
        /// fixed-height scroll view, with a "View Success Criteria" bar below it. The frame is
        /// shown only when HasRubric is true.
        /// </summary>
        private View BuildRubric()
        {
            var grid = BuildRubricGrid();
            // Anchoring at the top-left corner makes the 0.75 scale shrink the grid towards that
            // corner, so the top-left of the grid stays in view inside the 150-unit scroll view.
            grid.AnchorX = 0;
            grid.AnchorY = 0;
            grid.Scale(0.75);

            // The scroll view is disabled, so the preview stays still and acts as a picture.
            // Tapping the bar opens the full rubric for whatever model the grid is bound to at tap
            // time.
            var rubricPreview = new StackLayout()
                .AddChild(new ScrollView()
                    .Content(grid)
                    .Orientation(ScrollOrientation.Both)
                    .HeightRequest(150)
                    .IsEnabled(false))
                .AddChild(new Frame()
                    .Content(new Label().Text("View Success Criteria".T()).Margin(10, 5, 10, 10).SetStyle(default(CaltaliaStyleModifier)))
                    .BackgroundColor(Color.White)
                    .CornerRadius(0)
                    .AddTapGestureRecognizer(() => OpenRubric(grid.BindingContext as TaskResponseModel)));

            return new StackLayout()
                .AddChild(new Label().TextBinding("RubricTitle"))
                .AddChild(new Frame()
                    .BackgroundColor(Color.LightGray)
                    .BorderColor(Color.Gray)
                    .Margin(0,0,0,5)
                    .CornerRadius(5)
                    .HorizontalOptions(LayoutOptions.StartAndExpand)
                    .Content(rubricPreview)
                    .IsVisibleBinding("HasRubric"));
        }

        /// <summary>
        /// Builds a grid whose cells are made in the BindingContextChanged handler. Row 0 holds the
        /// headers, column 0 holds the criterion names, and the level columns start at 1. A gray
        /// background with 1-unit spacing, and every slot filled by a cell, makes the gray show
        /// only as lines between cells.
        /// </summary>
        private Grid BuildRubricGrid()
        {
            var grid = new Grid()
                .BackgroundColor(Color.Gray)
                .RowSpacing(1)
                .ColumnSpacing(1)
                .HorizontalOptions(LayoutOptions.StartAndExpand)
                .VerticalOptions(LayoutOptions.StartAndExpand);

            grid.BindingContextChanged += (s, e) =>
            {
                var model = grid.BindingContext as TaskResponseModel;
                if (model == null) return;

                // A reused cell gets another model, so the grid is emptied and filled again.
                grid.Children.Clear();
                grid.RowDefinitions.Clear();
                grid.ColumnDefinitions.Clear();

                // Cell (0,0) holds the "Success Criteria" heading above the criterion-name column.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.AddChild(new Frame().CornerRadius(0)
                        .BackgroundColor(Color.LightGray).Content(new Label().Text("Success Criteria".T()).FontAttributes(FontAttributes.Bold).VerticalOptions(LayoutOptions.Start).WidthRequest(100)
                            .Margin(10, 5)), 0, 0);

                // The row starts at 1 because row 0 holds the headers. The col counter continues
                // after the level loop, so it ends up pointing at the first column after the
                // levels.
                var row = 1;
                var col = 1;
                // Column 0 is the criterion-name column. Each level then adds one column, so with
                // three levels the count becomes 4 and col ends at 4.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                foreach (var level in model.RubricLevels)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.AddChild(new Frame().CornerRadius(0).BackgroundColor(Color.LightGray).Content(new Label().Text(level).FontAttributes(FontAttributes.Bold).VerticalOptions(LayoutOptions.Start)
                            .Margin(10, 5)), col, 0);
                    col++;
                }
                // For set-task, an extra mark header is added only when the first criterion has at
                // least as many cells as there are columns so far. With three levels, 4 columns
                // exist, so a criterion holding 4 or more cells gets a header at col 4. It reads
                // "Mark Out Of" when the assessment type is "overall-mark".
                if (model.EventType.Equals("set-task") && model.RubricCriteria.Any())
                {
                    if (model.RubricCriteria.First().Value.Count >= grid.ColumnDefinitions.Count)
                    {
                        var markText = "Mark".T();
                        if (model.RubricAssessmentType.Equals("overall-mark")) markText = "Mark Out Of".T();
                        if (!string.IsNullOrEmpty(markText)) //Add extra space for grade
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        grid.AddChild(new Frame().CornerRadius(0)
                            .BackgroundColor(Color.LightGray)
                            .Content(new Label().Text(markText).FontAttributes(FontAttributes.Bold).VerticalOptions(LayoutOptions.Start).Margin(10, 5)), col, 0);
                    }
                }
                // For mark-and-grade the same size test decides the header. It reads "Grade" when
                // the assessment type is "overall-grade" and "Mark" otherwise, and it sits at the
                // same col as above.
                if (model.EventType.Equals("mark-and-grade") && model.RubricCriteria.Any())
                {
                    if (model.RubricCriteria.First().Value.Count >= grid.ColumnDefinitions.Count)
                    {
                        var markText = "";
                        if(model.EventType.Equals("mark-and-grade"))
                        {
                            markText = "Mark".T();
                            if (model.RubricAssessmentType.Equals("overall-grade")) markText = "Grade".T();
                        }
                        if (!string.IsNullOrEmpty(markText)) //Add extra space for grade
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        grid.AddChild(new Frame().CornerRadius(0)
                            .BackgroundColor(Color.LightGray)
                            .Content(new Label().Text(markText).FontAttributes(FontAttributes.Bold).VerticalOptions(LayoutOptions.Start).Margin(10, 5)), col, 0);
                    }
                }

                // Turns true the first time a row gets the feedback column and then stays true for
                // all later rows. This drives the green tint of the last column.
                bool isMarkAndGrade = false;
                foreach (var criteria in model.RubricCriteria)
                {
                    // Each criterion adds one row, with its name in column 0 of that row.
                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    grid.AddChild(new Frame().CornerRadius(0)
                        .BackgroundColor(Color.LightGray)
                        .Content(new Label().Text(criteria.Key).VerticalOptions(LayoutOptions.CenterAndExpand).Margin(10, 5)), 0, row);

                    // Resets to the first level column for each criterion row.
                    col = 1;

                    // The feedback column is added when a mark-and-grade row has exactly as many
                    // cells as the grid has columns. With 5 columns and a 5-cell row, a sixth
                    // column gets the "Feedback" header. The next 5-cell row no longer matches 6
                    // columns, so the column is added only once.
                    if (model.EventType.Equals("mark-and-grade") && criteria.Value.Count == grid.ColumnDefinitions.Count)
                    {
                        isMarkAndGrade = true;
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        //add feedback column for every mark and grade
                        grid.AddChild(new Frame().CornerRadius(0)
                            .BackgroundColor(Color.LightGray)
                            .Content(new Label().Text("Feedback".T()).FontAttributes(FontAttributes.Bold).VerticalOptions(LayoutOptions.Start).Margin(10, 5)),
                            grid.ColumnDefinitions.Count - 1, 0);
                    }

                    // Each cell goes at col from 1 upward, so a row's cells are placed in order
                    // across the level, mark and feedback columns.
                    foreach (var c in criteria.Value)
                    {
                        var bgColor = Color.White;
                        // SelectedCriteria maps a criterion name to a zero-based cell index. The
                        // cell at col - 1 equal to that index gets the blue tint; with index 2,
                        // the cell in column 3 is tinted.
                        if (model.SelectedCriteria.ContainsKey(criteria.Key))
                        {
                            var index = model.SelectedCriteria[criteria.Key];
                            if (index.Equals(col - 1))
                            {
                                bgColor = Color.FromRgb(214, 234, 248);
                            }
                        }
                        // With 6 columns, col 5 is the last column, so the cell placed there gets
                        // the green tint instead. This colour is set after the blue one, so it
                        // wins when both apply.
                        if (isMarkAndGrade && col == grid.ColumnDefinitions.Count -1) // -1 as we need to keep track of rubrics with fewer levels 
                        {
                            bgColor = Color.FromRgb(218, 235, 208);
                        }
                        // Empty cell texts add no view. The hole-filling pass below then puts a
                        // plain white cell in that slot.
                        if (!string.IsNullOrEmpty(c))
                        {

                            grid.AddChild(new Frame().CornerRadius(0)
                                .BackgroundColor(bgColor)
                                .Content(new Label().Text(c).VerticalOptions(LayoutOptions.StartAndExpand).Margin(10, 5).WidthRequest(150)), col, row);
                        }
                        col++;
                    }
                    row++;
                }

                //ensure grid doesn't have holes in it
                for (var r = 0; r < grid.RowDefinitions.Count; r++)
                {
                    // Every row and column slot without a child gets a blank white frame. This
                    // includes header slots left empty and rows shorter than the column count, so
                    // the gray background never shows through as a block.
                    for (var c = 0; c < grid.ColumnDefinitions.Count; c++)
                    {
                        if (!grid.Children.Any(v => Grid.GetColumn(v) == c && Grid.GetRow(v) == r))
                            grid.AddChild(new Frame().CornerRadius(0).BackgroundColor(Color.White), c, r);
                    }
                }
            };
            return grid;
        }

        /// <summary>
        /// Pushes a page with the full-size rubric for the given model. For mark-and-grade the page
        /// also shows the overall mark circles and feedback above the rubric.
        /// </summary>
        private void OpenRubric(TaskResponseModel model)
        {
            var page = new RubricPage();
            page.BackgroundColor = Color.White;
            page.Title = "Success Criteria".T();

            var stack = new StackLayout().Margin(10).Spacing(10);
            if (model.EventType.Equals("mark-and-grade"))
            {
                stack.AddChild(new Label().Text("Overall Mark".T()).FontAttributes(FontAttributes.Bold))
                    .AddChild(GetMarks())
                    .AddChild(new Label().Text("Overall Feedback".T()).FontAttributes(FontAttributes.Bold))
                    .AddChild(GetDescription());
            }
            // Assigning page.ScrollView inside this expression is what gives RubricPage the scroll
            // view it uses when it appears. BuildRubricGrid returns a new grid here, separate from
            // the preview's.
            stack.AddChild(page.ScrollView = new ScrollView()
                   .Orientation(ScrollOrientation.Both)
                   .HorizontalOptions(LayoutOptions.Start)
                   .VerticalOptions(LayoutOptions.Start)
                   .Content(new StackLayout()
                       .AddChild(new Label().TextBinding("RubricTitle"))
                       .AddChild(new Frame()
                           .BackgroundColor(Color.LightGray)
                           .BorderColor(Color.Gray)
                           .CornerRadius(5)
                           .Content(BuildRubricGrid()))));
            page.Content = stack;
            // Setting the page's binding context after building the content flows the model down
            // to the new grid. That fires its BindingContextChanged handler and builds the cells,
            // and it also feeds the title, mark and feedback bindings.
            page.BindingContext = model;
            // Close pops the page from the main page's navigation stack.
            page.ToolbarItems.Add(new ToolbarItem().Text("Close".T()).Command(() => Application.Current.MainPage.Navigation.PopAsync()));
            Application.Current.MainPage.Navigation.PushAsync(page);
        }

        /// <summary>
        /// Page type used only by OpenRubric. ScrollView must be set before the page appears,
        /// because OnAppearing uses it without a null check.
        /// </summary>
        private class RubricPage : ContentPage
        {
            public ScrollView ScrollView { get; set; }

            protected override void OnAppearing()
            {
                base.OnAppearing();

                // The two scrolls run one after the other on the main thread, each animated: first
                // to the end of the content, then back to the start.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ScrollView.ScrollToAsync(ScrollView.Content, ScrollToPosition.End, true);
                    await ScrollView.ScrollToAsync(ScrollView.Content, ScrollToPosition.Start, true);
                });
            }
        }

        /// <summary>
        /// Wraps a description HTML fragment in an embedded page template for the simple-HTML web
        /// view. The resource is read again on every call.
        /// </summary>
        private string CreateHTML(string s)
        {
            var assembly = this.GetType().Assembly;
            var stream = assembly.GetManifestResourceStream("Caltalia.NET.Embedded.FCEditorBase.html");
            string text = "";
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            // The viewport tag pins the page to the device width at scale 1 with no zooming.
            text = "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/>" + text;

            // The fragment replaces the placeholder comment in the template. If the template has
            // no such placeholder, the fragment is not included.
            return text.Replace("<!--[TP-HTML-CONTENT]-->", s);
        }

        /// <summary>
        /// The mark-and-grade card has two alternative headers: "added a mark" when MarkGrade is
        /// empty and "added a mark and a grade" otherwise. Below them come the description, the
        /// mark circles and the rubric preview.
        /// </summary>
        private void CreateMarkAndGradeTemplate()
        {
            _markAndGradeTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(new StackLayout()
                                .AddChild(GetHeader("AuthorName", new PropertyConverter<string, string>(authorName => string.Format("{0} added {1}:".T(), authorName, "a mark".T()))).IsVisibleBinding("MarkGrade", new PropertyConverter<string, bool>(grade => String.IsNullOrEmpty(grade))))
                                .AddChild(GetHeader("AuthorName", new PropertyConverter<string, string>(authorName => string.Format("{0} added {1} and {2}:".T(), authorName, "a mark".T(), "a grade".T()))).IsVisibleBinding("MarkGrade", new PropertyConverter<string, bool>(grade => !String.IsNullOrEmpty(grade))))
                                .AddChild(GetDescription())
                                .AddChild(GetMarks())
                                .AddChild(BuildRubric())
                            )
                            .Build()
                        )
                }
            );
        }
        
        /// <summary>
        /// Three circles side by side. The grade circle shows only when MarkGrade is non-empty. The
        /// mark-out-of text and the percent circles show only when MarkMark has a value.
        /// </summary>
        private View GetMarks()
        {
            return new StackLayout().Orientation(StackOrientation.Horizontal).AddChild(
                new CircleBuilder(30).IsVisibleBinding("MarkGrade", new PropertyConverter<string, bool>((grade) => !string.IsNullOrEmpty(grade)))
                    .Color(Color.LightGray).Content(new Label()
                        .Margin(3)
                        .TranslationY(DeviceHelper.On(0, -2, -2))
                        .HorizontalOptions(LayoutOptions.CenterAndExpand)
                        .VerticalOptions(LayoutOptions.CenterAndExpand)
                        .TextBinding("MarkGrade"))
                    .Build()).AddChild(
                new CircleBuilder(30).IsVisibleBinding("MarkMark", new PropertyConverter<double?, bool>((mark) => mark.HasValue)).Color(Color.LightGray).Content(
                    new Label()
                        .Margin(3)
                        .TranslationY(DeviceHelper.On(0, -2, -2))
                        .HorizontalOptions(LayoutOptions.CenterAndExpand)
                        .VerticalOptions(LayoutOptions.CenterAndExpand)
                        .TextBinding("MarkOutOfText")).Build()).AddChild(
                new CircleBuilder(30).IsVisibleBinding("MarkMark", new PropertyConverter<double?, bool>((mark) => mark.HasValue)).Color(Color.LightGray).Content(
                    new Label()
                        .Margin(3)
                        .TranslationY(DeviceHelper.On(0, -2, -2))
                        .HorizontalOptions(LayoutOptions.CenterAndExpand)
                        .VerticalOptions(LayoutOptions.CenterAndExpand).TextBinding("MarkPercent")).Build());
        }

        /// <summary>
        /// The revert card shows the author header and the description. The bottom padding of 20 is
        /// shared by most of the simple cards.
        /// </summary>
        private void CreateRevertTaskTemplate()
        {
            _revertTaskTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                    .AddChild(GetAuthorHeader("{0} reverted this task to To Do".T()))
                                    .AddChild(GetDescription())
                            ).Build()
                        )
                }
            );
        }

        /// <summary>
        /// Header-only card. Its format uses only {0}, and string.Format ignores the extra
        /// student-name argument.
        /// </summary>
        private void CreateMarkAsDoneTemplate()
        {
            _markAsDoneTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                    .AddChild(GetAuthorHeader("{0} marked this as Done.".T())))
                            .Build()
                        )
                }
            );
        }

        /// <summary>
        /// The comment card is the author header followed by the comment text, with its links made
        /// tappable by GetDescription.
        /// </summary>
        private void CreateCommentTemplate()
        {
            _commentTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                    .AddChild(GetAuthorHeader("{0} added a comment:".T()))
                                    .AddChild(GetDescription())
                            ).Build()
                        )
                }
            );
        }

        /// <summary>
        /// The add-file card shows the file name in a tappable frame. Below it is either
        /// "Downloaded" when FileExists is true, or a spinner with "Downloading" when it is false.
        /// </summary>
        private void CreateAddFileTemplate()
        {
            _addFileTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(new StackLayout()
                                .AddChild(GetAuthorHeader("{0} sent a file.".T()))
                                .AddChild(new Frame { BorderColor = Color.LightGray }
                                    .AddTapGestureRecognizer(OpenFile)
                                    .Content(new Label().Margin(10).TextBinding("Filename").SetStyle(CaltaliaStyle.TeacherName, default(CaltaliaStyleModifier)))
                                )
                                .AddChild(
                                    new Label().Text("Downloaded").TextColor(Color.Green).SetStyle(CaltaliaStyle.CaptionLabel)
                                        .IsVisibleBinding("FileExists").HorizontalOptions(LayoutOptions.EndAndExpand))
                                .AddChild(new StackLayout().Orientation(StackOrientation.Horizontal).HorizontalOptions(LayoutOptions.EndAndExpand)
                                    .IsVisibleBinding("FileExists", new PropertyConverter<bool, bool>(b => !b))
                                    .AddChild(new ActivityIndicator().WidthRequest(30).HorizontalOptions(LayoutOptions.EndAndExpand).VerticalOptions(LayoutOptions.Center).IsRunning(true))
                                    .AddChild(new Label().Text("Downloading".T()).SetStyle(CaltaliaStyle.CaptionLabel).VerticalOptions(LayoutOptions.Center).HorizontalOptions(LayoutOptions.EndAndExpand)))
                            )
                            .Build()
                        )
                }
            );
        }

        /// <summary>
        /// Tap handler for the add-file frame. It reads the model from the frame's binding context
        /// and opens that model's file.
        /// </summary>
        private void OpenFile(Frame frame)
        {
            var model = frame.BindingContext as TaskResponseModel;
            model.OpenFile();
        }

        /// <summary>
        /// Header-only card for archived tasks.
        /// </summary>
        private void CreateArchivedTaskTemplate()
        {
            _archiveTaskTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                    .AddChild(GetAuthorHeader("{0} archived the task.".T())))
                            .Build()
                        )
                }
            );
        }

        /// <summary>
        /// Header-only card for unarchived tasks.
        /// </summary>
        private void CreateUnarchivedTaskTemplate()
        {
            _unarchiveTaskTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                    .AddChild(GetAuthorHeader("{0} unarchived the task.".T())))
                            .Build()
                        )
                }
            );
        }

        /// <summary>
        /// The excused card uses both header arguments, {0} for the author and {1} for StudentName,
        /// followed by the description.
        /// </summary>
        private void CreateExcusedTemplate()
        {
            _excusedTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                    .AddChild(GetAuthorHeader("{0} excused {1}.".T()))
                                    .AddChild(GetDescription())
                            ).Build()
                        )
                }
            );
        }

        /// <summary>
        /// Same layout as the excused card, with the unexcused wording.
        /// </summary>
        private void CreateUnexcusedTemplate()
        {
            _unexcusedTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                                        .AddChild(GetAuthorHeader("{0} unexcused {1}.".T()))
                                    .AddChild(GetDescription())
                            ).Build()
                        )
                }
            );
        }

        /// <summary>
        /// Header-only card for task edits. The card does not show what changed.
        /// </summary>
        private void CreateEditedTaskTemplate()
        {
            _taskEditedTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                    .AddChild(GetAuthorHeader("{0} edited the task.".T()))
                            ).Build()
                        )
                }
            );
        }

        /// <summary>
        /// The resubmission card uses bottom padding of 10 instead of 20. The description below the
        /// header carries the request text.
        /// </summary>
        private void CreateRequestResubmissionTemplate()
        {
            _requestResubmissionTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 10)
                                    .AddChild(GetAuthorHeader("{0} requested resubmission:".T()))
                                    .AddChild(GetDescription())
                            ).Build()
                        )
                }
            );
        }

        /// <summary>
        /// Header-only card for reminders.
        /// </summary>
        private void CreateSentReminderTemplate()
        {
            _sentReminderTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                    .AddChild(GetAuthorHeader("{0} sent a reminder.".T()))
                            ).Build()
                        )
                }
            );
        }

        /// <summary>
        /// The completion card shows the author header and the description.
        /// </summary>
        private void CreateConfirmTaskIsCompleteTemplate()
        {
            _confirmTaskIsCompleteTemplate = new DataTemplate(() =>
                new CaltaliaViewCell
                {
                    View = new Frame { BackgroundColor = _backgroundColor }
                        .Padding(10, 5)
                        .Content(new CardBuilder()
                            .Padding(10)
                            .Content(
                                new StackLayout()
                                    .Padding(0, 0, 0, 20)
                                    .AddChild(GetAuthorHeader("{0} confirmed this task is complete.".T()))
                                    .AddChild(GetDescription())
                            ).Build()
                        )
                }
            );
        }

        /// <summary>
        /// Header whose title fills format with AuthorName as {0} and StudentName as {1}.
        /// StudentName is read when the converter runs, not when the header is built.
        /// </summary>
        public View GetAuthorHeader(string format)
        {
            return GetHeader("AuthorName",
                new PropertyConverter<string, string>(authorName =>
                    string.Format(format, authorName, StudentName)));
        }

        /// <summary>
        /// A horizontal row with a caption bound to the given property, optionally converted. A
        /// time stamp is pushed to the right end, and it is computed from the whole model bound as
        /// ".".
        /// </summary>
        public View GetHeader(string binding, PropertyConverter<string, string> converter = null)
        {
            return new StackLayout().Orientation(StackOrientation.Horizontal)
                .AddChild(new Label().SetStyle(CaltaliaStyle.CaptionLabel).TextBinding(binding, converter))
                .AddChild(new Label().SetStyle(CaltaliaStyle.CaptionLabel)
                    .TextBinding(".", new PropertyConverter<object, string>(o =>
                    {
                        var model = o as TaskResponseModel;
                        if (model == null) return null;
                        // set-task events show only the short day and date, without a time, so the
                        // stamp matches a date rather than an activity time.
                        if (model.EventType.Equals("set-task"))
                        {
                            return model.Date.ToString("ddd dd MMM");
                        }
                        else
                        {
                            // Other events are compared by calendar day with the local clock. An
                            // event at 14:05 today shows "14:05", one at 14:05 the day before
                            // shows "Yesterday 14:05", and older ones show the short day, date and
                            // time.
                            if (model.Date.Date.Equals(DateTime.Now.Date))
                            {
                                return model.Date.ToString("HH:mm");
                            }
                            else if (model.Date.Date.Equals(DateTime.Now.Date.AddDays(-1)))
                            {
                                return string.Format("Yesterday {0}".T(), model.Date.ToString("HH:mm"));
                            }
                            else
                            {
                                return model.Date.ToString("ddd dd MMM HH:mm");
                            }
                        }
                    })).HorizontalOptions(LayoutOptions.EndAndExpand));
        }

        /// <summary>
        /// A description label that turns http/https URLs into tappable spans. It is hidden when
        /// Description is null or empty.
        /// </summary>
        private View GetDescription()
        {
            return new Label().AddTapGestureRecognizer(label =>
            {
                // Tapping the whole label is handled only on iOS. It opens the link only when the
                // description holds exactly one valid http/https URL, and does nothing for zero or
                // several.
                if (Device.RuntimePlatform != Device.iOS) return;
                var model = label.BindingContext as TaskResponseModel;
                if (model == null) return;
                List<string> uris = new List<string>();
                var regx = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                foreach (Match match in regx.Matches(model.Description))
                {
                    Uri result;
                    if (Uri.TryCreate(match.Value, UriKind.Absolute, out result))
                    {
                        if (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps)
                        {
                            uris.Add(result.ToString());
                        }
                    }
                }

                if (uris.Count == 1)
                {
                    Device.OpenUri(new Uri(uris.First()));
                }
            }).IsVisibleBinding("Description", new PropertyConverter<string, bool>(s => !string.IsNullOrEmpty(s)))
            .Margin(0, 10, 0, 0)
            .FormattedTextBinding("Description", new PropertyConverter<string, FormattedString>(s =>
            {
                // Collects the matched link texts in order of appearance, keeping only those that
                // parse as absolute http or https URIs.
                var uris = new List<string>();
                var regx = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);

                // An event without a message (an excuse, a confirmation) binds a null description.
                foreach (Match match in regx.Matches(s ?? ""))
                {
                    Uri result;
                    if (Uri.TryCreate(match.Value, UriKind.Absolute, out result))
                    {
                        if (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps)
                        {
                            uris.Add(match.Value);
                        }
                    }
                }
                var formatted = new FormattedString();

                // The description is shown inside double quotes. Because of the opening quote, the
                // first link is always found past index 0, so the text before it, at least the
                // quote, becomes its own span.
                s = '"' + s + '"';

                foreach (var item in uris)
                {
                    // Each search runs on the text left after the previous link, so a link that
                    // appears twice is matched at each place in turn.
                    var index = s.IndexOf(item);

                    if (index > 0)
                    {
                        //Add Front Text
                        formatted.AddSpan(new Span { Text = s.Substring(0, index) });
                        // s now starts at the link, so the link span and the cut by item.Length
                        // below line up with it.
                        s = s.Substring(index);
                    }

                    var span = new Span
                    {
                        TextColor = StyleExtensions.LinkTextColor,
                        TextDecorations = TextDecorations.Underline,
                        Text = item
                    };
                    // Each link span opens its own URL, which the lambda captures per loop pass.
                    span.AddTapGestureRecognizer(() =>
                    {
                        Device.OpenUri(new Uri(item));
                    });
                    formatted.AddSpan(span);
                    s = s.Substring(item.Length);
                }

                // Whatever follows the last link, at least the closing quote, becomes the final
                // plain span.
                if (!string.IsNullOrEmpty(s))
                {
                    formatted.AddSpan(new Span { Text = s });
                }

                return formatted;
            }));
        }

        #endregion
    }
}
