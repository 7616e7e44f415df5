/*
 * Builds a scrollable form for creating a personal task: a title entry, due date and class rows, a
 * description editor, and a grid of photo and video attachments. The page binds to the injected
 * page model, so the due date and class labels and the Done toolbar item resolve against it, and
 * taps on those rows hand off to the model's async pickers with this page's Navigation. The
 * attachment grid holds no state of its own. It is cleared and rebuilt from the model's
 * Attachments after the media action sheet's callback and after a successful removal.
 */
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Caltalia.Core.Helpers;
using Caltalia.NET.Helpers;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Caltalia.XF.Views;

namespace Caltalia.NET.Pages
{
    /// <summary>
    /// Keeps references to the title entry, description editor and attachment grid, which are
    /// assigned while the layout is built rather than in field initializers.
    /// </summary>
    public class AddPersonalTaskPage : CaltaliaPage, IAddPersonalTaskPage
    {
        /// <summary>
        /// Shared with BindingContext, so bindings and direct calls both reach the same model
        /// instance.
        /// </summary>
        IAddPersonalTaskPageModel _model;
        IFileHelper _fileHelper;
        IAttachmentHelper _attachmentHelper;

        /// <summary>
        /// Assigned inside TaskTitleEntry as the entry is created, so it is set only after Build
        /// has run.
        /// </summary>
        CaltaliaEntry _taskTitle;
        CaltaliaEditor _taskDescription;

        Grid _photosAndVideosGrid;

        public AddPersonalTaskPage(IFileHelper fileHelper,
                                   IAddPersonalTaskPageModel addPersonalTaskPageModel,
                                   IMessagingHelper messagingHelper,
                                   IAttachmentHelper attachmentHelper) : base(messagingHelper)
        {
            // Set before Build so the TextBinding and CommandBinding paths created there resolve
            // against the model.
            BindingContext = _model = addPersonalTaskPageModel;
            _fileHelper = fileHelper;
            _attachmentHelper = attachmentHelper;

            NavigationPage.SetHasNavigationBar(this, true);

            // The button binds by name to DoneCommand on the binding context. Its text goes
            // through T() like the other labels on the page.
            ToolbarItems.Add(new ToolbarItem().Text("Done".T()).CommandBinding("DoneCommand"));

            // Must run last, because the tap handlers and the first grid fill read _model,
            // _fileHelper and _attachmentHelper.
            Build();
        }

        void Build()
        {
            this.BackgroundColor(Color.FromRgb(226, 229, 234));

            // The attachment grid is stored in _photosAndVideosGrid in the same expression that
            // adds it, so later repopulation works on the instance shown on screen.
            Content = new ScrollView().Content(

                      new StackLayout().Orientation(StackOrientation.Vertical)
                                       .Spacing(0)
                                       .AddChild(TitleLabel("Task Title".T()))
                                       .AddChild(Divider())
                                       .AddChild(TaskTitleEntry())
                                       .AddChild(Divider())
                                       .AddChild(TitleLabel("Details".T()))
                                       .AddChild(Divider())
                                       .AddChild(new StackLayout().Orientation(StackOrientation.Vertical)
                                                                  .Padding(15, 0, 15, 0)
                                                                  .Spacing(0)
                                                                  .BackgroundColor(Color.White)
                                                                  .AddChild(DueDateControl())
                                                                  .AddChild(Divider())
                                                                  .AddChild(ClassControl()))
                                       .AddChild(Divider())
                                       .AddChild(TitleLabel("Task Description".T()))
                                       .AddChild(Divider())
                                       .AddChild(TaskDescriptionEditor())
                                       .AddChild(Divider())
                                       .AddChild(TitleLabel("Photos and Videos (optional)".T()))
                                       .AddChild(_photosAndVideosGrid = PhotosAndVideosSelector())
                      );

            // The first fill shows the two add buttons plus any attachments the model already
            // holds.
            RepopulatePhotosAndVideosGrid();

        }

        Label TitleLabel(string title) => new Label().Text(title).Margin(10, 15, 10, 5);
        BoxView Divider() => new BoxView().HeightRequest(1).BackgroundColor(Color.LightGray);

        View TaskTitleEntry() => new StackLayout().Padding(10, 0).BackgroundColor(Color.White).AddChild(_taskTitle = new CaltaliaEntry().Keyboard(KeyboardFlags.CapitalizeSentence));
        /// <summary>
        /// The right-hand label shows the bound SelectedDueDateTitle, and tapping the row opens the
        /// model's calendar starting at SelectedDueDate.
        /// </summary>
        View DueDateControl() => new StackLayout().Orientation(StackOrientation.Horizontal).Padding(0, 10, 0, 5).AddChild(
                                                  new Label().Text("Due Date".T()).HorizontalTextAlignment(TextAlignment.Start)).AddChild(
                                                  new Label().TextBinding("SelectedDueDateTitle").HorizontalOptions(LayoutOptions.EndAndExpand).HorizontalTextAlignment(TextAlignment.End)).AddChild(
                                                  new CaltaliaImage().TintColor(Color.LightGray).Source("NavRight")).
                                                  AddTapGestureRecognizer(() => _model.DisplayCalendarAsync(_model.SelectedDueDate,Navigation));
        /// <summary>
        /// Works like the due date row. The label binds to SelectedClassName and a tap opens the
        /// model's class picker.
        /// </summary>
        View ClassControl() => new StackLayout().Orientation(StackOrientation.Horizontal).Padding(0, 10, 0, 5).AddChild(
                                                new Label().Text("Class".T()).HorizontalTextAlignment(TextAlignment.Start)).AddChild(
                                                new Label().TextBinding("SelectedClassName").HorizontalOptions(LayoutOptions.EndAndExpand).HorizontalTextAlignment(TextAlignment.End)).AddChild(
                                                new CaltaliaImage().TintColor(Color.LightGray).Source("NavRight")).
                                                AddTapGestureRecognizer(() => _model.DisplayClassPickerAsync(Navigation));
        View TaskDescriptionEditor() => new StackLayout().Padding(10, 0).BackgroundColor(Color.White).AddChild(_taskDescription = new CaltaliaEditor().HeightRequest(100));

        Grid PhotosAndVideosSelector()
        {
            // The three equal star columns match attachmentsPerRow in
            // RepopulatePhotosAndVideosGrid.
            return new Grid().AddColumn(GridLength.Star).AddColumn(GridLength.Star).AddColumn(GridLength.Star).Padding(10, 5).RowSpacing(10).ColumnSpacing(10);
        }

        void RepopulatePhotosAndVideosGrid()
        {
            // Clearing first stops a rebuild from stacking new cells on top of the old ones.
            _photosAndVideosGrid.Children.Clear();

            var row = 0;
            var col = 0;
            // The add-photo and add-video buttons fill columns 0 and 1 of row 0, so attachments
            // start at column 2. For example, four attachments land at (0,2), (1,0), (1,1) and
            // (1,2), and col then wraps to 0 on row 2.
            var attachmentsPerRow = 3;

            _photosAndVideosGrid.AddChild(AttachmentButtonFor(AttachmentType.Photo).Row(row).Column(col));
            col++;
            _photosAndVideosGrid.AddChild(AttachmentButtonFor(AttachmentType.Video).Row(row).Column(col));
            col++;

            foreach (var attachment in _model.Attachments)
            {
                var viewForThisAttachment = AttachmentView(attachment)
                               .Row(row)
                               .Column(col)
                               .HeightRequest(50);

                _photosAndVideosGrid.AddChild(viewForThisAttachment);

                col++;
                // Wraps to the next row once a row's three cells are used. The check runs after
                // every attachment, so col never reaches 3 when placing a view.
                if (col == attachmentsPerRow)
                {
                    col = 0;
                    row++;
                }
            }

        }

        /// <summary>
        /// Picks the view from the type the helper derives from the file name. Each case returns a
        /// single-cell grid with the delete button layered over the content in the same cell.
        /// </summary>
        View AttachmentView(AttachmentModel attachment)
        {
            var fileType = _attachmentHelper.Type(attachment.FileName);

            switch (fileType)
            {
                case AttachmentType.Photo:
                    return new Grid().AddChild(new Image().Row(0).Column(0).Source(attachment.Source))
                                     .AddChild(DeleteAttachmentButton(attachment));
                case AttachmentType.Video:
                    // Shows the video as a still preview: nothing plays on load and no controls
                    // appear. The file is located through _fileHelper from the attachment's file
                    // name rather than from attachment.Source.
                    var mediaElement = new MediaElement()
                    {
                        AutoPlay = false,
                        ShowsPlaybackControls = false,
                        Source = new Xamarin.CommunityToolkit.Core.FileMediaSource() { File = _fileHelper.CurrentLocalPathForFilePath(attachment.FileName) }
                    }.Row(0).Column(0);
                    return new Grid().AddChild(mediaElement)
                                     .AddChild(DeleteAttachmentButton(attachment));
                // Any type other than photo or video falls back to a centered file name label.
                default:
                    return new Grid().AddChild(new Label().Row(0).Column(0).Text(attachment.FileName).FontSize(NamedSize.Small).TextColor(StyleExtensions.LinkTextColor).HorizontalOptions(LayoutOptions.Center).VerticalOptions(LayoutOptions.Center))
                                     .AddChild(DeleteAttachmentButton(attachment));
            }
        }

        View DeleteAttachmentButton(AttachmentModel attachment)
        {
            // Pinned to End and Start within the shared cell, so the 20x20 icon sits in the
            // top-right corner of the attachment.
            return new Image().Row(0).Column(0).HeightRequest(20).WidthRequest(20).HorizontalOptions(LayoutOptions.End).VerticalOptions(LayoutOptions.Start).Source("Cancel_o")
                .AddTapGestureRecognizer(() => RemoveAttachment(attachment));
        }

        void RemoveAttachment(AttachmentModel attachment)
        {
            // Rebuilds only when the model reports that it removed the attachment. Otherwise the
            // grid stays as it is.
            if (_model.RemoveAttachment(attachment)) RepopulatePhotosAndVideosGrid();
        }

        View AttachmentButtonFor(AttachmentType type)
        {
            // The dash array draws 3 units and skips 1, measured in multiples of the stroke
            // thickness.
            var dashedLineStyle = new Xamarin.Forms.Shapes.Rectangle
            {
                StrokeDashArray =
            {
                3,
                1
            },
                StrokeThickness = 2,
                Stroke = Brush.LightSlateGray
            };

            // The icon source is "Add" plus the enum name, e.g. "AddPhoto". The label localizes
            // "Add Photo" or "Add Video". The rectangle and the stack share cell (0,0) so the
            // dashed border frames the button. Android gets 10 units of bottom padding, and other
            // platforms get none. A tap opens the model's media action sheet for this type and
            // passes a callback that rebuilds the grid.
            return new Grid().AddChild(dashedLineStyle.Row(0).Column(0))
                             .AddChild(new StackLayout().Orientation(StackOrientation.Vertical)
                                                        .HeightRequest(50).Row(0).Column(0)
                                                        .Padding(0, 10, 0, Device.RuntimePlatform == Device.Android ? 10 : 0)
                                                        .AddChild(new CaltaliaImage().HorizontalOptions(LayoutOptions.CenterAndExpand).TintColor(StyleExtensions.LinkTextColor).Source("Add" + type.ToString()))
                                                        .AddChild(new Label().FontSize(NamedSize.Small).HorizontalOptions(LayoutOptions.CenterAndExpand).TextColor(StyleExtensions.LinkTextColor).Text($"Add {type.ToString()}".T()))
                                                        .AddTapGestureRecognizer(() =>
                   _model.DisplayMediaActionSheetAsync(type, () => RepopulatePhotosAndVideosGrid())));
        }

    }
}
