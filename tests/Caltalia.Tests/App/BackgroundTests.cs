using System;
using Caltalia.Core.Database;
using System.IO;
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
    /// What the app does beside the user's own steps: the sync on resume, push notifications,
    /// forced and support sign-in, branding, the broadcast receiver, the user's identity and the
    /// push id.
    /// </summary>
    public class BackgroundTests
    {
        [Fact]
        public async Task ResumingSyncsAndTheDashboardShowsTheServersNewData()
        {
            await using var phone = await Session.SignedInAsync();
            var data = phone.Server.Data;
            lock (data)
            {
                var task = new SchoolTask { Id = "109", Title = "Poem", SetterGuid = "U3001", SetDate = DateTime.Today, DueDate = DateTime.Today.AddDays(2), Classes = { "G7A" }, Recipients = { "U2001" } };
                task.AddEvent("set-task", "U2001", "U3001", DateTime.Now);
                data.Tasks.Add(task);
                data.Messages.Add(new Message { Id = 504, FromGuid = "U3001", AllRecipients = "Helen Lee", Sent = DateTime.Now, Body = "Trip tomorrow." });
                data.Bookmarks.Add(new Bookmark { Guid = "B9", Title = "Trip form", Type = "Recommended", SimpleUrl = "/trip", FromGuid = "U3001", Created = DateTime.Now });
            }

            var synced = Session.SyncFinished();
            phone.Pause();
            phone.Resume();
            await synced.WaitAsync(TimeSpan.FromSeconds(30));
            phone.Screen.Settle();

            var expected = new[] { "3", "Bookmarks to read", "2", "Messages to read", "Ann Lee", "1", "Tasks overdue", "3", "Tasks due" };
            Assert.Equal(expected, Lines(phone.Screen.Text.Split("Tom Lee")[0]).Where(expected.Contains).ToArray());
        }

        /// <summary>
        /// Each tap starts the app again over the running one, as Android does; the older app's
        /// dashboard must not try to open the notification too.
        /// </summary>
        [Fact]
        public async Task TappedNotificationsOfferToOpenWhatTheyName()
        {
            await using var phone = await Session.SignedInAsync(d => d.SchoolPost = true);

            (string Type, string Id, string Alert, string Shown)[] cases =
            {
                ("message", null, "You have received a new message.", "[View all messages]"),
                ("schoolPostMessage", "9001", "You have received a new message.", "\"Science museum trip\""),
                ("schoolPostMessages", null, "You have received a new message.", "\"SchoolPost\""),
                ("recommendedBookmark", "B4", "You have received a new bookmark.", "\"Lunch menu\""),
            };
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
                phone.Server.Data.RevokeTokens();
            }
            phone.Pause();
            phone.Resume();
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/Login/api/loginui"));

            var synced = Session.SyncFinished();
            phone.Screen.Tap("Sign in as Helen Lee");
            await synced.WaitAsync(TimeSpan.FromSeconds(30));
            Assert.True(phone.Screen.WaitFor("Tasks overdue"), phone.Screen.Text);
            Assert.Single(phone.Server.Data.Tokens);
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

            await Task.WhenAll(Enumerable.Range(0, 20).Select(i => Task.Run(() => tokens.SaveAsync(new Caltalia.NET.Domain.Token { Secret = "s" + i }))));

            Assert.Single(await Resolve<ILocalDatabase>().FetchAllAsync<Caltalia.NET.Domain.Token>());
        }

        [Fact]
        public async Task AStagingCodeOpensTheSupportSignInWhoseGetTokenSignsInOnceSignedIn()
        {
            await using var phone = await Session.AtSchoolCodeAsync();
            phone.Screen.Type("School Code", "..oakfield", submit: true);
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.staging.schools.example/Login/api/loginui"));

            phone.Screen.Tap("Get Token");
            Assert.Equal("Unable to get a token.", Handset.Dialog.Title);
            phone.Screen.Answer("Ok");

            phone.Screen.Tap("Sign in as Helen Lee");
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.staging.schools.example/Login/signedin"));
            phone.Screen.Tap("Get Token");
            Assert.True(phone.Screen.WaitFor("Tasks overdue"));
            Assert.Equal("U1001", phone.Server.Data.Tokens.Single().UserGuid);
        }

        [Fact]
        public async Task TheSchoolsBrandingColoursTheBarAndShowsTheLogoAndNoneKeepsTheGrey()
        {
            await using (var phone = await Session.SignedInAsync())
            {
                Assert.Equal((Color.FromHex("#1F5FA8"), Color.White, Color.White), NavigationBar());
                var logo = Handset.Run(() => ShownViews(Handset.VisiblePage).OfType<Image>().Select(i => i.Source).OfType<FileImageSource>().Select(f => f.File).Single(f => f.Contains("schoollogo")));
                Assert.Equal(phone.Server.Data.Logo, File.ReadAllBytes(logo));
            }

            await using (var phone = await Session.SignedInAsync(d => d.Styles.Clear()))
            {
                Assert.Equal((Color.FromHex("#ebeef2"), Color.FromRgb(52, 152, 219), Color.FromHex("555b65")), NavigationBar());
                Assert.DoesNotContain(Handset.Run(() => ShownViews(Handset.VisiblePage).OfType<Image>().ToList()), i => i.Source is FileImageSource f && f.File.Contains("schoollogo"));
            }
        }

        [Fact]
        public async Task BootCompletedTakesAndReleasesTheReceiversWakeLock()
        {
            await using var phone = await Phone.StartAsync();
            var before = Handset.WakeLocks.Count;

            phone.Broadcast(Intent.ActionBootCompleted);

            Assert.Equal(new[] { ("GCM Broadcast Reciever Tag", true), ("GCM Broadcast Reciever Tag", false) }, Handset.WakeLocks.Skip(before));
        }

        [Fact]
        public async Task PendoGetsTheSignedInVisitorAndAnAnonymousOneAfterLogOut()
        {
            await using var phone = await Session.SignedInAsync();
            Assert.True(Handset.WaitUntil(() => Handset.PendoVisitors.Last().VisitorId != null, TimeSpan.FromSeconds(10)));
            var visitor = Handset.PendoVisitors.Last();
            Assert.Equal(("Installation:inst-oakfield-1:U1001", "inst-oakfield-1"), (visitor.VisitorId, visitor.AccountId));
            Assert.Equal(("Parent", "oakfield.schools.example", Handset.AndroidId),
                (visitor.VisitorData["role"].ToString(), visitor.VisitorData["site"].ToString(), visitor.VisitorData["device"].ToString()));

            phone.Screen.Tap("Settings");
            phone.Screen.Tap("Log Out");
            phone.Screen.Tap("Log Out");
            Assert.True(phone.Screen.WaitFor("同意"));
            Assert.True(Handset.WaitUntil(() => Handset.PendoVisitors.Last().VisitorId == null, TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public async Task ThePushIdIsRegisteredAtSignInAndAtEachSync()
        {
            var fcm = Handset.FirebaseToken;
            try
            {
                await using var phone = await Session.SignedInAsync();
                Assert.Equal("firebase:" + fcm, phone.Server.Data.Tokens.Single().PushId);

                Handset.FirebaseToken = "fcm-renewed";
                var synced = Session.SyncFinished();
                phone.Pause();
                phone.Resume();
                await synced.WaitAsync(TimeSpan.FromSeconds(30));
                Assert.Equal("firebase:fcm-renewed", phone.Server.Data.Tokens.Single().PushId);
            }
            finally
            {
                Handset.FirebaseToken = fcm;
            }
        }

        private static (Color Bar, Color Text, Color Title) NavigationBar() => Handset.Run(() =>
        {
            var bar = (CaltaliaNavigationPage)Xamarin.Forms.Application.Current.MainPage;
            return (bar.BarBackgroundColor, bar.BarTextColor, bar.TitleTextColor);
        });

        /// <summary>The page's views that show: each visible, inside visible parents.</summary>
        private static View[] ShownViews(Element element) =>
            ((IElementController)element).LogicalChildren.OfType<VisualElement>().Where(v => v.IsVisible)
                .SelectMany(v => (v is View view ? new[] { view } : new View[0]).Concat(ShownViews(v))).ToArray();
    }
}
