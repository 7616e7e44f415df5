/*
 * Builds a bottom toolbar as a single-row grid of icon buttons and hides trailing buttons behind a
 * More button when the grid is too narrow. GetToolbar creates one column per enabled item plus a
 * final More column, with each column's width bound to its item's Visible flag. The grid's
 * SizeChanged handler then sets those flags from the available width. Tapping More pushes a
 * translucent modal page listing copies of the hidden items, which an icon tap, a backdrop tap or
 * a resize dismisses. Grid children must stay in column order with More last, because the width
 * logic skips the last child.
 */
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Caltalia.Core.Helpers;
using Caltalia.XF.Views;
using Xamarin.Forms;

namespace Caltalia.NET.Managers
{
    public class ToolbarManager : IToolbarManager
    {
        private readonly ILog _log;
        private readonly IToolbarModel _toolbarModel;
        private readonly IMapper _mapper;
        private Grid _grid;
        private ToolbarItemModel _more;
        /// <summary>
        /// Narrowest width each button may have before items start moving into the More popup.
        /// </summary>
        private const int _minButtonWidth = 80;
        /// <summary>
        /// Non-null only while the More popup is shown, and used as the guard against popping it
        /// twice.
        /// </summary>
        private ContentPage _morePage;
        private string _selectedTabName;

        public ToolbarManager(ILog log, IToolbarModel toolbarModel, IMapper mapper)
        {
            _toolbarModel = toolbarModel;
            _mapper = mapper;
            _log = log;
        }

        public async Task<View> GetToolbar(string selectedTabName)
        {
            _selectedTabName = selectedTabName;
            _grid = new Grid().BackgroundColor(Color.White).Padding(10, 10).ColumnSpacing(0).AddRow(GridLength.Auto);
            // Every resize reruns the visibility calculation.
            _grid.SizeChanged += (s, e) => SizeChanged();

            var buttons = await _toolbarModel.GetToolbarItemModels();

            int i = 0;
            // Disabled items get no column at all, and i tracks the column each enabled icon goes
            // into.
            foreach (var button in buttons.Where(button => button.Enabled))
            {
                var column = new ColumnDefinition {BindingContext = button };
                // width is 0 if not visible
                var selected = button.Title == selectedTabName;
                // A hidden item keeps its column but at zero width, so the remaining star columns
                // share the width evenly.
                column.SetBinding(ColumnDefinition.WidthProperty, "Visible",
                    converter: new PropertyConverter<bool, GridLength>(
                        b => b ? GridLength.Star : new GridLength(0)));
                _grid.ColumnDefinitions.Add(column);
                _grid.AddChild(CreateIcon(button, selected), i, 0);
                i++;
            }
                
            // add more button
            _more = new ToolbarItemModel(async () => await TappedMoreAsync())
            {
                Title = "More".T(), Icon = "More.png"
            };
            var moreColumn = new ColumnDefinition {BindingContext = _more };
            // width is 0 if not visible
            moreColumn.SetBinding(ColumnDefinition.WidthProperty, "Visible",
                converter: new PropertyConverter<bool, GridLength>(
                    b => b ? GridLength.Star : new GridLength(0)));
            _grid.ColumnDefinitions.Add(moreColumn);
            // The More icon is added last so it is the final grid child, which SizeChanged relies
            // on.
            _grid.AddChild(CreateIcon(_more, false), _grid.ColumnDefinitions.Count - 1, 0);

            return _grid;
        }

        private async Task TappedMoreAsync()
        {
            _log.I();

            // calculate contents
            var contents = new Grid().AddRow(GridLength.Auto).ColumnSpacing(15)
                .VerticalOptions(LayoutOptions.CenterAndExpand)
                .HorizontalOptions(LayoutOptions.CenterAndExpand);
            // The page starts fully transparent and fades in after being pushed. The white frame
            // is the toolbar's height, and its bottom margin of almost that height places it just
            // above the toolbar.
            _morePage = new ContentPage().BackgroundColor(Color.Black.MultiplyAlpha(0.2))
                .Opacity(0).Content(new StackLayout()
                    .HorizontalOptions(LayoutOptions.FillAndExpand)
                    .VerticalOptions(LayoutOptions.FillAndExpand)
                    .AddTapGestureRecognizer(async () => await DismissMoreAsync()) // tap on backdrop
                    .AddChild(new Frame() //white frame at the bottom
                        .HeightRequest(_grid.Height)
                        .BackgroundColor(Color.White)
                        .HorizontalOptions(LayoutOptions.EndAndExpand)
                        .VerticalOptions(LayoutOptions.EndAndExpand)
                        .Margin(20, 20, 20, _grid.Height-2)
                        .Padding(30, 0) //left and right padding
                        .Content(contents)
                    )
                );
            // Add more icons
            foreach (var view in _grid.Children.Where(v => !(v.BindingContext as ToolbarItemModel).Visible))
            {
                contents.AddColumn(GridLength.Auto);
                var button = view.BindingContext as ToolbarItemModel;
                // Each hidden item is copied and the copy made visible, so the popup icon shows
                // while the original stays hidden in the toolbar.
                var toolbarItem = _mapper.Map<ToolbarItemModel>(button);
                toolbarItem.Visible = true;
                var icon = CreateIcon(toolbarItem, toolbarItem.Title == _selectedTabName);
                contents.AddChild(icon, contents.Children.Count, 0);
            }

            // Pushed without animation, because the fade supplies the transition.
            await _grid.Navigation.PushModalAsync(_morePage , false);
            await _morePage.FadeTo(1, 100, Easing.CubicIn);
        }

        private async Task DismissMoreAsync()
        {
            // Returns early when no popup is shown, so every icon tap can call it, including taps
            // in the toolbar itself.
            if (_morePage == null)
                return;
            
            await _morePage.FadeTo(0, 100, Easing.CubicIn);
            await _grid.Navigation.PopModalAsync(false);
            _morePage = null;
        }

        public void SizeChanged()
        {
            // A resize closes any open popup. _morePage is cleared first so a later
            // DismissMoreAsync does not pop again, and the pop is not awaited because this handler
            // is synchronous.
            if (_morePage != null)
            {
                // dismiss more popup
                _morePage = null;
                _grid.Navigation.PopModalAsync(false);
            }

            // calculate width of toolbar buttons
            var contentsWidth = _minButtonWidth * (_grid.Children.Count - 1); // take away more button
            if (contentsWidth <= _grid.Bounds.Width)
            {
                // everything can be visible
                for (int i = 0; i < _grid.Children.Count - 1; i++) // don't include more button
                {
                   var button = _grid.Children[i].BindingContext as ToolbarItemModel;
                   button.Visible = true;
                }

                _more.Visible = false;
                return;
            }
            
            // Figure out how many need turning off: enough to cover the overflow, plus one for the
            // "More" column that takes their place, so at least two.
            var countToOff = (int)Math.Ceiling((contentsWidth - _grid.Bounds.Width) / _minButtonWidth) + 1;
            
            // Example: six buttons need 480 units in a 400-wide grid, so the 80-unit overflow
            // gives ceil(1) + 1 = 2. Buttons 0 to 3 stay visible, and buttons 4 and 5 hide.
            for (int i = 0; i < _grid.Children.Count -1; i++) // don't include more button
            {
                var button = _grid.Children[i].BindingContext as ToolbarItemModel;
                button.Visible = i < _grid.Children.Count - 1 - countToOff; // don't include more
            }

            // In this branch countToOff is at least two, so More shows whenever buttons were
            // hidden.
            _more.Visible = countToOff > 1; // turn on more if more than 1 item hidden
        }

        public void Subscribe()
        {
            // Subscribe and Unsubscribe only forward to the toolbar model.
            _toolbarModel.Subscribe();
        }

        public void Unsubscribe()
        {
            _toolbarModel.Unsubscribe();
        }

        private View CreateIcon(ToolbarItemModel model, bool selected)
        {
            // The selected tab's icon and title use the link color, and the others use the primary
            // text color.
            var color = selected ? StyleExtensions.LinkTextColor : StyleExtensions.PrimaryTextColor;
            var item = new StackLayout().BindingContext(model)
                .AddTapGestureRecognizer(async () =>
                {
                    // in case this is the more view
                    await DismissMoreAsync();
                    // Closes the More popup before running the item's action, which covers taps on
                    // icons inside the popup.
                    model.Action();
                })
                .IsVisibleBinding("Visible")
                .Orientation(StackOrientation.Vertical)
                .Spacing(5)
                .AddChild(new Grid().AddColumn(GridLength.Auto).AddRow(GridLength.Auto).HorizontalOptions(LayoutOptions
                    .CenterAndExpand).AddChild(
                    new CaltaliaImage().Row(0).Column(0).TintColor(color).Source(model.Icon))
                    .AddChild(new Frame()
                        .Row(0).Column(0)
                        .HorizontalOptions(LayoutOptions.EndAndExpand).VerticalOptions(LayoutOptions.Start)
                        .TranslationX(8).TranslationY(-8)
                        .HeightRequest(16).WidthRequest(16)
                        .CornerRadius(8)
                        .BackgroundColor(Color.FromHex("3498DB"))
                        .IsVisibleBinding("Counter",
                            converter: new PropertyConverter<int, bool>(i => i > 0))
                        .Content(new Label().TextBinding("Counter")
                            .FontSize(NamedSize.Small)
                            .SetStyle(CaltaliaStyle.Caption)
                            .TextColor(Color.White).VerticalOptions(LayoutOptions.CenterAndExpand)
                            .HorizontalOptions(LayoutOptions.CenterAndExpand)
                            .TranslationY(Device.RuntimePlatform == Device.UWP ? -3 : 0)
                        )))
                .AddChild(new Label().VerticalOptions(LayoutOptions.Center)
                    .HorizontalOptions(LayoutOptions.CenterAndExpand)
                    .SetStyle(CaltaliaStyle.Caption)
                    .Text(model.Title).TextColor(color)
                    .HorizontalTextAlignment(TextAlignment.Center));
            // The returned view's visibility tracks Visible, and the blue badge over the icon's
            // corner shows Counter only when it is above zero.
            return item;
        }
    }
}
