using System.Collections.Generic;
using System.Windows.Input;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Xamarin.Forms;

namespace Caltalia.XF.Pages
{
    /// <summary>
    /// Base of the app's pages. TitleColor is set by the app's style for the navigation bar
    /// title. Pages with tabs build them with GetTab, put them in GetSegmentedControlBar and call
    /// UpdateSelectedFrame once the bar exists; the first tab starts selected.
    /// </summary>
    public class CaltaliaPage : ContentPage
    {
        public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(CaltaliaPage), Color.Default);

        /// <summary>
        /// The colour of the navigation bar buttons when the school's branding is off.
        /// </summary>
        private static readonly Color TabColor = Color.FromRgb(52, 152, 219);

        private readonly List<Frame> _tabs = new List<Frame>();
        private Frame _selectedTab;

        public CaltaliaPage(IMessagingHelper messagingHelper)
        {
        }

        public Color TitleColor
        {
            get => (Color)GetValue(TitleColorProperty);
            set => SetValue(TitleColorProperty, value);
        }

        /// <summary>
        /// Lays the tabs out side by side in equal columns.
        /// </summary>
        protected View GetSegmentedControlBar(params View[] tabs)
        {
            var bar = new Grid().ColumnSpacing().Padding(20, 10);
            for (var i = 0; i < tabs.Length; i++)
                bar.AddColumn(GridLength.Star).AddChild(tabs[i], i, 0);
            return bar;
        }

        protected View GetTab(string title, ICommand command) => GetTab(title, null, command);

        /// <summary>
        /// A tap selects the tab, shows the selection and then runs the command.
        /// </summary>
        protected View GetTab(string title, string automationId, ICommand command)
        {
            var tab = new Frame()
                .CornerRadius(4)
                .BorderColor(TabColor)
                .Padding(5)
                .Content(new Label().Text(title).HorizontalTextAlignment(TextAlignment.Center));
            if (automationId != null)
                tab.AutomationId(automationId);
            tab.AddTapGestureRecognizer(() =>
            {
                _selectedTab = tab;
                UpdateSelectedFrame();
                command.Execute(null);
            });
            _tabs.Add(tab);
            if (_selectedTab == null)
                _selectedTab = tab;
            return tab;
        }

        /// <summary>
        /// Fills the selected tab with the tab colour and shows the others in outline.
        /// </summary>
        protected void UpdateSelectedFrame()
        {
            foreach (var tab in _tabs)
            {
                var selected = tab == _selectedTab;
                tab.BackgroundColor = selected ? TabColor : Color.White;
                ((Label)tab.Content).TextColor = selected ? Color.White : TabColor;
            }
        }
    }
}
