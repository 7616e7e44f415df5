using System;
using Caltalia.Core.Database;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using AndroidDevice;
using Autofac;
using Caltalia.NET.Repositories;
using Caltalia.XF.Pages;
using Stubs.Phone;
using Stubs.School;
using Xamarin.Forms;
using Xunit;

using static Caltalia.Tests.App.Session;

namespace Caltalia.Tests.App
{
    /// <summary>
    /// What the app does beside the user's own steps: the sync on resume with the push id, push
    /// notifications, forced and support sign-in, branding, the broadcast receiver and the user's
    /// identity.
    /// </summary>
    public class BackgroundTests
    {
        /// <summary>
        /// The first sign-in registers the starting token as "firebase:" plus that token. The test
        /// then swaps the token and resumes the app, and expects the server's one token to carry
        /// the new push id.
        /// </summary>
        [Fact]
        public async Task ResumingSyncsRegistersThePushIdAgainAndTheDashboardShowsTheServersNewData()
        {
            var fcm = Handset.FirebaseToken;
            await using var phone = await Session.SignedInAsync();
            var data = phone.Server.Data;
            lock (data)
            {
                Assert.Equal("firebase:" + fcm, data.Tokens.Single().PushId);
                var task = new SchoolTask { Id = "109", Title = "Poem", SetterGuid = "U3001", SetDate = DateTime.Today, DueDate = DateTime.Today.AddDays(2), Classes = { "G7A" }, Recipients = { "U2001" } };
                task.AddEvent("set-task", "U2001", "U3001", DateTime.Now);
                data.Tasks.Add(task);
                data.Messages.Add(new Message { Id = 504, FromGuid = "U3001", AllRecipients = "Helen Lee", Sent = DateTime.Now, Body = "Trip tomorrow." });
                data.Bookmarks.Add(new Bookmark { Guid = "B9", Title = "Trip form", Type = "Recommended", SimpleUrl = "/trip", FromGuid = "U3001", Created = DateTime.Now });
            }

            var synced = Session.SyncFinished();
            // A different token lets the final check tell that resuming registered the push id
            // again, rather than keeping the first one.
            Handset.FirebaseToken = "fcm-renewed";
            try
            {
                phone.Pause();
                phone.Resume();
                await synced.WaitAsync(TimeSpan.FromSeconds(30));
            }
            finally
            {
                Handset.FirebaseToken = fcm;
            }
            // Waits for the screen to settle after the sync, so the dashboard text read next shows
            // the new task, message and bookmark.
            phone.Screen.Settle();

            var expected = new[] { "3", "Bookmarks to read", "2", "Messages to read", "Ann Lee", "1", "Tasks overdue", "3", "Tasks due" };
            // Split keeps only the text before the first "Tom Lee". Where then keeps only the
            // lines that equal an expected entry, so their order and repeats must match: both
            // lines reading "3" are needed, for example.
            Assert.Equal(expected, Lines(phone.Screen.Text.Split("Tom Lee")[0]).Where(expected.Contains).ToArray());
            lock (data)
            {
                // Still a single token, so registering again replaced the push id rather than
                // adding a second token row.
                Assert.Equal("firebase:fcm-renewed", data.Tokens.Single().PushId);
            }
        }

        /// <summary>
        /// Each tap starts the app again over the running one, as Android does; the older app's
        /// dashboard must not try to open the notification too.
        /// </summary>
        [Fact]
        public async Task TappedNotificationsOfferToOpenWhatTheyName()
        {
            // SchoolPost is switched on in the server's data, so the schoolPost notification types
            // have something to open.
            await using var phone = await Session.SignedInAsync(d => d.SchoolPost = true);

            (string Type, string Id, string Alert, string Shown)[] cases =
            {
                ("message", null, "You have received a new message.", "[View all messages]"),
                ("schoolPostMessage", "9001", "You have received a new message.", "\"Science museum trip\""),
                ("schoolPostMessages", null, "You have received a new message.", "\"SchoolPost\""),
                ("recommendedBookmark", "B4", "You have received a new bookmark.", "\"Lunch menu\""),
            };
            // Each case taps one notification, answers its alert with View, and waits for text
            // shown only by the item it names. A failure reports the type and the whole screen.
            foreach (var (type, id, alert, shown) in cases)
            {
                phone.TapNotification(type, id);
                Assert.True(phone.Screen.WaitFor("!! alert: " + alert));
                phone.Screen.Answer("View");
                Assert.True(phone.Screen.WaitFor(shown), type + "\n" + phone.Screen.Text);
            }
        }

        [Fact]
        public async Task ARevokedTokenSendsTheAppBackToSignInForTheSameSchool()
        {
            await using var phone = await Session.SignedInAsync();
            lock (phone.Server.Data)
            {
                // With the tokens revoked, the next resume is expected to show this school's own
                // sign-in page, not the school-code screen.
                phone.Server.Data.RevokeTokens();
            }
            phone.Pause();
            phone.Resume();
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/Login/api/loginui"));

            var synced = Session.SyncFinished();
            phone.Screen.Tap("Sign in as Helen Lee");
            await synced.WaitAsync(TimeSpan.FromSeconds(30));
            Assert.True(phone.Screen.WaitFor("Tasks overdue"), phone.Screen.Text);
            lock (phone.Server.Data)
            {
                // Signing in again must leave exactly one token in the server's data.
                Assert.Single(phone.Server.Data.Tokens);
            }
        }

        /// <summary>
        /// After a forced sign-in the old dashboard and the new one both save the token when the
        /// sync finishes: saves at the same moment must each replace the one row.
        /// </summary>
        [Fact]
        public async Task TokenSavesAtTheSameMomentKeepItsOneRow()
        {
            await using var phone = await Session.AtSchoolCodeAsync();
            var tokens = Resolve<ITokenRepository>();

            // Twenty saves with different secrets run at once on pool threads. Whichever save
            // finishes last, the local table must hold a single Token row.
            await Task.WhenAll(Enumerable.Range(0, 20).Select(i => Task.Run(() => tokens.SaveAsync(new Caltalia.NET.Domain.Token { Secret = "s" + i }))));

            Assert.Single(await Resolve<ILocalDatabase>().FetchAllAsync<Caltalia.NET.Domain.Token>());
        }

        [Fact]
        public async Task AStagingCodeOpensTheSupportSignInWhoseGetTokenSignsInOnceSignedIn()
        {
            await using var phone = await Session.AtSchoolCodeAsync();
            // The leading ".." leads to the staging host's sign-in page, as the asserted address
            // shows.
            phone.Screen.Type("School Code", "..oakfield", submit: true);
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.staging.schools.example/Login/api/loginui"));

            phone.Screen.Tap("Get Token");
            // Before anyone has signed in, Get Token has nothing to take and shows this alert.
            // After sign-in, the same button signs the app in as U1001.
            Assert.True(phone.Screen.WaitFor("!! alert: Unable to get a token."));
            phone.Screen.Answer("Ok");

            phone.Screen.Tap("Sign in as Helen Lee");
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.staging.schools.example/Login/signedin"));
            phone.Screen.Tap("Get Token");
            Assert.True(phone.Screen.WaitFor("Tasks overdue"));
            lock (phone.Server.Data)
            {
                Assert.Equal("U1001", phone.Server.Data.Tokens.Single().UserGuid);
            }
        }

        [Fact]
        public async Task TheSchoolsBrandingColoursTheBarAndNoneKeepsTheGrey()
        {
            await using (var phone = await Session.SignedInAsync())
            {
                // The tuple order is bar, text, title. The school's styles give a blue bar with
                // white text and title.
                Assert.Equal((Color.FromHex("#1F5FA8"), Color.White, Color.White), NavigationBar());
            }

            await using (var phone = await Session.SignedInAsync(d => d.Styles.Clear()))
            {
                // With no styles, the app falls back to a grey bar, blue text and a dark grey
                // title.
                Assert.Equal((Color.FromHex("#ebeef2"), Color.FromRgb(52, 152, 219), Color.FromHex("555b65")), NavigationBar());
            }
        }

        [Fact]
        public async Task BootCompletedTakesAndReleasesTheReceiversWakeLock()
        {
            await using var phone = await Phone.StartAsync();
            // Handset.WakeLocks is shared by the handset and may already hold entries, so only the
            // entries after this count are compared.
            var before = Handset.WakeLocks.Count;

            phone.Broadcast(Intent.ActionBootCompleted);

            // Exactly one acquire (true) and then one release (false) under the receiver's tag,
            // with nothing else.
            Assert.Equal(new[] { ("GCM Broadcast Reciever Tag", true), ("GCM Broadcast Reciever Tag", false) }, Handset.WakeLocks.Skip(before));
        }

        [Fact]
        public async Task PendoGetsTheSignedInVisitor()
        {
            await using var phone = await Session.SignedInAsync();
            // Earlier entries may have no VisitorId yet, so the test waits up to ten seconds for
            // the latest one to get one.
            Assert.True(Handset.WaitUntil(() => Handset.PendoVisitors.Last().VisitorId != null, TimeSpan.FromSeconds(10)));
            var visitor = Handset.PendoVisitors.Last();
            // The visitor id is "Installation:", the installation id, ":" and the user guid:
            // inst-oakfield-1 and U1001 here.
            Assert.Equal(("Installation:inst-oakfield-1:U1001", "inst-oakfield-1"), (visitor.VisitorId, visitor.AccountId));
            Assert.Equal(("Parent", "oakfield.schools.example", Handset.AndroidId),
                (visitor.VisitorData["role"].ToString(), visitor.VisitorData["site"].ToString(), visitor.VisitorData["device"].ToString()));
        }

        /// <summary>
        /// Reads the colours inside Handset.Run and returns its value. The main page must be a
        /// CaltaliaNavigationPage, or the cast throws.
        /// </summary>
        private static (Color Bar, Color Text, Color Title) NavigationBar() => Handset.Run(() =>
        {
            var bar = (CaltaliaNavigationPage)Xamarin.Forms.Application.Current.MainPage;
            return (bar.BarBackgroundColor, bar.BarTextColor, bar.TitleTextColor);
        });
    }
}
