/*
 * Checks the signed-in dashboard and its bottom toolbar by parsing the phone's screen text,
 * matching the counts and children that the server's data gives. Every test starts on the
 * dashboard through Session.SignedInAsync. Lines strips the dump's marks, and Toolbar keeps only
 * the part from the last [Dashboard] item on, after the screen settles. The narrow-screen test
 * changes the process-wide Handset.ScreenSize and restores it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using AndroidDevice;
using Stubs.Phone;
using Xamarin.Forms;
using Xunit;

using static Caltalia.Tests.App.Session;

namespace Caltalia.Tests.App
{
    /// <summary>
    /// The dashboard (jobs 10, 13, 18) and the bottom toolbar (job 19) on a phone.
    /// </summary>
    public class DashboardTests
    {
        [Fact]
        public async Task OverviewShowsTheLogoTheCountsAndEachChildWithItsNoticeInThePhonesOrder()
        {
            // Splitting at the toolbar's [Dashboard] item leaves only the page body above it for
            // the comparison below.
            await using var phone = await Session.SignedInAsync();

            // Narrower than 680: the side bar's cards sit in the dashboard, the logo first, the website and settings last.
            Assert.Equal(new[]
            {
                "== Dashboard ==", "2", "Bookmarks to read", "1", "Message to read",
                "Ann Lee", "View Ann's Profile", "1", "Tasks overdue", "2", "Tasks due", "View all tasks",
                "Tom Lee", "View Tom's Profile", "Mr Brook has asked Tom to do a task again.", "1", "Tasks overdue", "3", "Tasks due", "View all tasks",
                "Oakfield School Caltalia Website", "Settings",
            }, Lines(phone.Screen.Text.Split("[Dashboard]")[0].TrimEnd()));
            // Takes the first file image on the page, the logo, on the UI thread and compares its
            // bytes with the server's logo, so the saved file must match the download byte for
            // byte.
            var logo = Handset.Run(() => Handset.VisiblePage.Descendants().OfType<Image>().Select(i => i.Source).OfType<FileImageSource>().First().File);
            Assert.Equal(phone.Server.Data.Logo, File.ReadAllBytes(logo));
        }

        [Fact]
        public async Task WithoutALogoTheDashboardShowsTheSchoolsName()
        {
            // Removing the parent-logo style on the server before sign-in leaves the app without a
            // logo.
            await using var phone = await Session.SignedInAsync(data => data.Styles.RemoveAll(s => s.Name == "parent-logo"));

            // Only the first three lines matter: the school's name stands where the logo was,
            // before the bookmark count.
            Assert.Equal(new[] { "== Dashboard ==", "Oakfield School", "2" }, Lines(phone.Screen.Text).Take(3));
        }

        [Fact]
        public async Task ChildrenAndTheSchoolWebsiteOpenSignedInInTheAppsWebView()
        {
            await using var phone = await Session.SignedInAsync();

            phone.Screen.Tap("Ann Lee");
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/profile?guid=U2001 \"Profile - Ann Lee\""));
            Assert.True(phone.Screen.WaitFor("== Ann's Profile =="));
            // The dump shows the target, but the web view is given the session URL with the target
            // in its prelogin query; the next two lines check both parts.
            var source = Handset.Run(() => ((UrlWebViewSource)Handset.VisiblePage.Descendants().OfType<WebView>().Single().Source).Url);
            Assert.StartsWith("https://oakfield.schools.example/login/api/getsession?", source);
            Assert.Equal("https://oakfield.schools.example/profile?guid=U2001", HttpUtility.ParseQueryString(new Uri(source).Query)["prelogin"]);

            phone.Screen.Back();
            phone.Screen.Tap("Tom Lee");
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/profile?guid=U2002 \"Profile - Tom Lee\""));
            phone.Screen.Back();
            phone.Screen.Tap("Oakfield School Caltalia Website");
            // The website card opens the school's root address, titled with the school's name.
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/ \"Oakfield School\""));
            Assert.True(phone.Screen.WaitFor("== Oakfield School Caltalia Website =="));
        }

        [Fact]
        public async Task ToolbarShowsTheUnreadCountsAndOpensEachSection()
        {
            await using var phone = await Session.SignedInAsync();

            // Each count comes before the item it belongs to, 2 before Bookmarks and 1 before
            // Messages, matching the dashboard's cards.
            Assert.Equal(new[] { "Dashboard", "2", "Bookmarks", "1", "Messages", "Planner", "Settings" }, Toolbar(phone));
            phone.Screen.Tap("Bookmarks");
            Assert.True(phone.Screen.WaitFor("== Bookmarks =="));
            // Moving to another section leaves the toolbar and its counts unchanged.
            Assert.Equal(new[] { "Dashboard", "2", "Bookmarks", "1", "Messages", "Planner", "Settings" }, Toolbar(phone));
            phone.Screen.Tap("Messages");
            Assert.True(phone.Screen.WaitFor("== Messages =="));
            phone.Screen.Tap("Planner");
            Assert.True(phone.Screen.WaitFor("Lessons today"));
            phone.Screen.Tap("Settings");
            Assert.True(phone.Screen.WaitFor("[Log Out]"));
            phone.Screen.Tap("Dashboard");
            Assert.True(phone.Screen.WaitFor("== Dashboard =="));
            Assert.True(phone.Screen.WaitFor("[Tasks overdue]"));
        }

        [Fact]
        public async Task OnANarrowerPhoneMoreHoldsTheItemsThatDoNotFit()
        {
            // ScreenSize is process-wide, so the old value is saved and put back in finally even
            // when an assertion fails.
            var size = Handset.ScreenSize;
            Handset.ScreenSize = new Size(360, 780);
            try
            {
                await using var phone = await Session.SignedInAsync();

                // At this width Planner and Settings no longer fit, and More takes their place.
                Assert.Equal(new[] { "Dashboard", "2", "Bookmarks", "1", "Messages", "More" }, Toolbar(phone));
                phone.Screen.Tap("More");
                // More shows the hidden items; its heading has no text, leaving only the == marks.
                Assert.Equal(new[] { "==", "Planner", "Settings" }, Lines(phone.Screen.Text));
                phone.Screen.Tap("Planner");
                Assert.True(phone.Screen.WaitFor("Lessons today"));
                // Picking an item from More must close it, leaving no modal page on the stack.
                Assert.Empty(Handset.Run(() => Application.Current.NavigationProxy.ModalStack));
                phone.Screen.Tap("More");
                phone.Screen.Tap("Settings");
                Assert.True(phone.Screen.WaitFor("[Log Out]"));
            }
            finally
            {
                Handset.ScreenSize = size;
            }
        }

        /// <summary>The bottom toolbar: the lines from its first item on.</summary>
        private static string[] Toolbar(Phone phone) => Lines("[Dashboard]" + phone.Screen.Settle().Split("[Dashboard]").Last());
    }
}
