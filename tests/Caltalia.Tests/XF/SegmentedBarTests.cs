using System.Linq;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Forms;
using Xunit;

namespace Caltalia.Tests.XF
{
    public class SegmentedBarTests
    {
        /// <summary>
        /// Builds its bar the way the Bookmarks, Messages and task list pages do.
        /// </summary>
        private class TwoTabPage : CaltaliaPage
        {
            public int FirstRuns, SecondRuns;
            public View First, Second;

            public TwoTabPage() : base(new MessagingHelper())
            {
                Content = new StackLayout().AddChild(GetSegmentedControlBar(
                    First = GetTab("Inbox", new Command(() => FirstRuns++)),
                    Second = GetTab("Archived", "Archived", new Command(() => SecondRuns++))));
                UpdateSelectedFrame();
            }
        }

        private static void Tap(View tab) =>
            ((TapGestureRecognizer)tab.GestureRecognizers.Single()).SendTapped(tab);

        private static bool Selected(View tab) => tab.BackgroundColor != Color.White;

        [Fact]
        public void FirstTabStartsSelectedAndATapMovesTheSelectionAndRunsItsCommand()
        {
            var page = new TwoTabPage();
            Assert.True(Selected(page.First));
            Assert.False(Selected(page.Second));
            Assert.Equal("Archived", page.Second.AutomationId);

            Tap(page.Second);

            Assert.False(Selected(page.First));
            Assert.True(Selected(page.Second));
            Assert.Equal((0, 1), (page.FirstRuns, page.SecondRuns));

            Tap(page.First);

            Assert.True(Selected(page.First));
            Assert.False(Selected(page.Second));
            Assert.Equal((1, 1), (page.FirstRuns, page.SecondRuns));
        }
    }
}
