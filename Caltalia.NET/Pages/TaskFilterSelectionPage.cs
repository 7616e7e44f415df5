/*
 * Lets the user pick values for one filter by showing the options of a BaseFilterHeaderModel in a
 * list and passing each tap to the model's ToggleOption. The model is the page's BindingContext,
 * so the list rows come from its Options property. In single-select mode a tap also closes the
 * page; in multi-select mode the page stays open until the user navigates back. The optional Clear
 * button resets the filter and closes the page.
 */
using System;
using Caltalia.NET.Pages.SelectionPages;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    public class TaskFilterSelectionPage : CaltaliaPage, ITaskFilterSelectionPage
    {
        /// <summary>
        /// The same model object is also the BindingContext, so changes made through ToggleOption
        /// show up in the bound list.
        /// </summary>
        private BaseFilterHeaderModel _model;
        
        public TaskFilterSelectionPage(BaseFilterHeaderModel selectedModel, IMessagingHelper messagingHelper) : base(messagingHelper)
        {
            NavigationPage.SetHasNavigationBar(this, true);

            BindingContext = _model = selectedModel;
            // The format string and the model title both pass through .T(). If Title is null, the
            // ?. yields null and string.Format inserts an empty string, giving "Filter: ".
            Title = string.Format("Filter: {0}".T(), selectedModel.Title?.T());


            // The Clear button is added only if a value is set when the page is built; it is not
            // added or removed later.
            if (_model.Value != null)
            {
                ToolbarItems.Add(new ToolbarItem().Text("Clear".T()).Command(async () =>
                {
                    // Toggling with null is how the model is asked to clear its selection.
                    _model.ToggleOption(null);

                    await Navigation.PopAsync();
                }));
            }

            Build();
        }

        private void Build()
        {
            // Each row shows the option title and a green "L" that is mirrored, rotated and
            // nudged, with offsets that differ on UWP. The "L" is visible when _model.Selected
            // returns true for that option's title.
            Content = new ListView().VerticalOptions(LayoutOptions.Fill).HorizontalOptions(LayoutOptions.Fill).HasUnevenRows(true).Footer(new StackLayout())
                                    .ItemsSourceBinding("Options")
                                    .AddItemSelected(async (sender, args) =>
                                    {
                                        // Setting SelectedItem back to null lets the same row be
                                        // tapped again, but it raises this event once more with a
                                        // null item, which this guard ignores.
                                        if (args.SelectedItem == null)
                                            return;

                                        ((ListView) sender).SelectedItem = null;

                                        _model.ToggleOption((FilterOptionModel) args.SelectedItem);

                                        // A multi-select filter keeps the page open so that more
                                        // options can be toggled.
                                        if (!_model.MultiSelect)
                                            await Navigation.PopAsync();
                                    })
                                    .ItemTemplate(() => new CaltaliaViewCell().View(new StackLayout()
                                                                               .Orientation(StackOrientation.Horizontal)
                                                                               .Margin(20d, 10d)
                                                                               .Spacing(2d)
                                                                               .AddChild(new Label().TextBinding("Title", s => s.T()))
                                                                               .AddChild(new Label().VerticalOptions(LayoutOptions.Center)
                                                                                                    .HorizontalOptions(LayoutOptions.EndAndExpand)
                                                                                                    .TextColor(Color.Green)
                                                                                                    .FontSize(Device.RuntimePlatform == Device.UWP ? NamedSize.Medium : NamedSize.Large)
                                                                                                    .RotationY(180)
                                                                                                    .Rotation(Device.RuntimePlatform == Device.UWP ? 45 : -45)
                                                                                                    .TranslationX(Device.RuntimePlatform == Device.UWP ? 2 : 0)
                                                                                                    .TranslationY(-2)
                                                                                                    .IsVisibleBinding(nameof(FilterOptionModel.Title),
                                                                                                                      title => _model.Selected(title))
                                                                                                    .Text("L"))));
        }
    }
}
