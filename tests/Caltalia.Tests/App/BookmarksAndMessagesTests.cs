/*
 * Drives the signed-in app through its bookmark and message lists and checks each effect in up to
 * three places: the screen text, the app's repositories resolved from its container, and the
 * server's data read under its lock. Each test starts from Session.SignedInAsync, sometimes
 * changing the server's data first, and disposes the phone when it ends. The private helpers parse
 * the screen's text dump. Rows filters titles and keeps their screen order, Dotted looks one line
 * above a row for the unread dot, SignedInTarget unpacks a session URL, and FontOf reads a row
 * label's font on the UI thread.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Autofac;
using AndroidDevice;
using Caltalia.NET.Repositories;
using Caltalia.XF.Pages.CaltaliaWebView;
using Stubs.Phone;
using Stubs.School;
using Xamarin.Forms;
using Xunit;

using static Caltalia.Tests.App.Session;

namespace Caltalia.Tests.App
{
    /// <summary>
    /// Bookmarks, the classic messages (no school-post capability) and the school-post messages,
    /// from the dashboard, against the server stand-in.
    /// </summary>
    public class BookmarksAndMessagesTests
    {
        /// <summary>
        /// Upper bound for each Handset.WaitUntil poll in these tests; it matches the 20 s that
        /// Session.Eventually allows for repository checks.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        [Fact]
        public async Task BookmarkTabsListNewestFirstUnreadBoldAndOpeningOneSignsInAndMarksItRead()
        {
            await using var phone = await Session.SignedInAsync();
            phone.Screen.Tap("Bookmarks to read");

            // Rows keeps only lines that start with one of the given titles, in screen order.
            // Passing a title from the other tab and getting just two back shows this tab holds
            // only those two, in this order.
            Assert.Equal(new[] { "Year 7 reading list", "Science fair form" }, Rows(phone.Screen.Text, "Year 7 reading list", "Science fair form", "Lunch menu"));
            // The unread bookmark's label is bold and the read one is plain; both are compared in
            // one tuple assertion.
            Assert.Equal((FontAttributes.Bold, FontAttributes.None), (FontOf("Year 7 reading list"), FontOf("Science fair form")));
            phone.Screen.Tap("Personal");
            Assert.Equal(new[] { "Lunch menu", "School calendar" }, Rows(phone.Screen.Text, "Lunch menu", "School calendar", "Year 7 reading list"));
            // Back to the first tab, so the tap below finds its row.
            phone.Screen.Tap("Recommended");

            phone.Screen.Tap("Year 7 reading list");
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/resources/reading-list \"Year 7 reading list\""));
            Assert.IsType<CaltaliaWebViewPage>(Handset.VisiblePage);
            // The read flag is stored asynchronously after the page opens, so the repository is
            // polled for up to 20 s rather than read once.
            Assert.True(await Eventually(async () => (await Resolve<IBookmarksRepository>().FetchById("B1")).Read));

            phone.Screen.Back();
            // Back on the list, the same label is no longer bold.
            Assert.Equal(FontAttributes.None, FontOf("Year 7 reading list"));
            phone.Screen.Tap("Dashboard");
            // With one unread bookmark left, the dashboard card uses the singular label and the
            // plural one must be gone.
            Assert.True(phone.Screen.WaitFor("Bookmark to read"));
            Assert.DoesNotContain("Bookmarks to read", phone.Screen.Text);
        }

        [Fact]
        public async Task AMessageShownForThreeSecondsIsMarkedReadOnTheServerAndLocally()
        {
            await using var phone = await Session.SignedInAsync();

            // Timed from before the tap, so never less than the time the message has shown.
            var shown = Stopwatch.StartNew();
            // Because the stopwatch started before this tap, a read flag seen while Elapsed is
            // still under 3 s really was set too early.
            phone.Screen.Tap("Message to read");
            Assert.True(phone.Screen.WaitFor("- [By Mr Price on"));
            // Reads the server's message under the data lock, since the server changes the same
            // data from its own threads.
            var read = Read(phone, d => d.Messages.Single(m => m.Id == 501).Read);
            Assert.False(read && shown.Elapsed < TimeSpan.FromSeconds(3), "marked read before 3 s");
            // Only after the timing check is the flag awaited, for up to Wait.
            Assert.True(Handset.WaitUntil(() => Read(phone, d => d.Messages.Single(m => m.Id == 501).Read), Wait));
            // The dashboard counts the messages stored on the phone.
            phone.Screen.Tap("Dashboard");
            Assert.True(phone.Screen.WaitFor("No messages to read"));
        }

        [Fact]
        public async Task ArchiveAndUnarchiveMoveAMessageBetweenTheTabsOnTheServerAndLocally()
        {
            await using var phone = await Session.SignedInAsync();
            phone.Screen.Tap("Message to read");

            // Holding the row opens its actions, from which Archive is chosen.
            phone.Screen.Hold("The Maths test is next week.");
            phone.Screen.Tap("Archive");
            // Archiving is confirmed in turn: the row leaves the inbox, the server's flag is set,
            // and the local repository record follows.
            Assert.True(Handset.WaitUntil(() => !phone.Screen.Text.Contains("The Maths test is next week."), Wait));
            Assert.True(Handset.WaitUntil(() => Read(phone, d => d.Messages.Single(m => m.Id == 502).Archived), Wait));
            Assert.True(await Eventually(async () => (await Resolve<IMessagesRepository>().FetchById(502)).Archived));

            phone.Screen.Tap("Archived");
            Assert.True(phone.Screen.WaitFor("The Maths test is next week."));
            // The archived tab lists the moved message above the older one; the third title is
            // passed only to show that it is absent.
            Assert.Equal(new[] { "The Maths test is next week.", "Welcome back to the new term." }, Rows(phone.Screen.Text, "The Maths test is next week.", "Welcome back to the new term.", "Ann read very well"));
            phone.Screen.Hold("The Maths test is next week.");
            phone.Screen.Tap("Unarchive");
            Assert.True(Handset.WaitUntil(() => !phone.Screen.Text.Contains("The Maths test is next week."), Wait));
            // Unarchive is the mirror image: each of the three places must drop the flag.
            Assert.True(Handset.WaitUntil(() => !Read(phone, d => d.Messages.Single(m => m.Id == 502).Archived), Wait));
            Assert.True(await Eventually(async () => !(await Resolve<IMessagesRepository>().FetchById(502)).Archived));
            phone.Screen.Tap("Inbox");
            Assert.True(phone.Screen.WaitFor("The Maths test is next week."));
        }

        [Fact]
        public async Task LinksInAMessageOpenInTheBrowserTheSchoolsSignedInAndOthersAsTheyAre()
        {
            // The added message is already read and carries two links, one to an outside host and
            // one to the school's host with a query.
            await using var phone = await Session.SignedInAsync(d => d.Messages.Add(new Message
            {
                Id = 504, FromGuid = "U3001", AllRecipients = "Helen Lee", Sent = DateTime.Now.AddDays(-5), Read = true,
                Body = "News: https://www.example.org/news and the letter: https://oakfield.schools.example/Resource.aspx?id=3"
            }));
            // Clearing first makes the count below exactly the three taps of this test.
            Handset.OpenedUris.Clear();
            // The token secret comes from the server, so SignedInTarget can check that each
            // signed-in URL carries it.
            var secret = Read(phone, d => d.Tokens.Single().Secret);
            phone.Screen.Tap("Message to read");

            phone.Screen.Tap("https://oakfield.schools.example/page.aspx?id=7");
            phone.Screen.Tap("https://www.example.org/news");
            phone.Screen.Tap("https://oakfield.schools.example/Resource.aspx?id=3");

            // Browser launches are asynchronous, so all three are awaited before they are indexed
            // in tap order.
            Assert.True(Handset.WaitUntil(() => Handset.OpenedUris.Count == 3, Wait));
            var opened = Handset.OpenedUris.ToArray();
            // Links on the school's host are wrapped in the session URL with the original link as
            // prelogin. The Resource.aspx link also gains officeint=on, while the outside link
            // opens unchanged.
            Assert.Equal("https://oakfield.schools.example/page.aspx?id=7", SignedInTarget(opened[0], secret));
            Assert.Equal("https://www.example.org/news", opened[1].AbsoluteUri);
            Assert.Equal("https://oakfield.schools.example/Resource.aspx?id=3&officeint=on", SignedInTarget(opened[2], secret));
        }

        [Fact]
        public async Task SchoolPostMessagesShowUnreadDotsOpenSignedInMarkedReadAndViewAllOpensTheInbox()
        {
            // Turning SchoolPost on before sign-in switches the messages card to the school-post
            // list.
            await using var phone = await Session.SignedInAsync(d => d.SchoolPost = true);
            phone.Screen.Tap("Messages to read");

            var text = phone.Screen.Text;
            Assert.Equal(new[] { "Science museum trip", "Term dates", "Parents' evening" }, Rows(text, "Science museum trip", "Term dates", "Parents' evening"));
            // Dotted checks the line above each title, so here the first and third rows are
            // unread.
            Assert.Equal((true, false, true), (Dotted(text, "Science museum trip"), Dotted(text, "Term dates"), Dotted(text, "Parents' evening")));

            phone.Screen.Tap("Science museum trip");
            // The opened address carries the message id and the culture as query.
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/schoolpost/inbox/9001?culture=en-GB"));
            Assert.True(phone.Screen.WaitFor("\"Science museum trip\""));
            Assert.IsType<CaltaliaWebViewPage>(Handset.VisiblePage);
            // As with bookmarks, the read flag is polled because it is stored after the page
            // opens.
            Assert.True(await Eventually(async () => (await Resolve<ISchoolPostMessagesRepository>().FetchById(9001)).Read));

            phone.Screen.Back();
            // Back on the list, the opened message no longer shows a dot.
            Assert.False(Dotted(phone.Screen.Text, "Science museum trip"));
            phone.Screen.Tap("View all messages");
            // View all messages opens the inbox address without an id.
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/schoolpost/inbox?culture=en-GB"));
            Assert.True(phone.Screen.WaitFor("[Parents' evening]"));

            phone.Screen.Back();
            phone.Screen.Tap("Dashboard");
            // With one unread school-post message left, the dashboard shows the singular label.
            Assert.True(phone.Screen.WaitFor("Message to read"));
            Assert.DoesNotContain("Messages to read", phone.Screen.Text);
        }

        [Fact]
        public async Task SchoolPostWithoutMessagesSaysSo()
        {
            // Both changes run under the data lock before sign-in, so the first sync brings no
            // school-post messages.
            await using var phone = await Session.SignedInAsync(d => { d.SchoolPost = true; d.SchoolPostMessages.Clear(); });
            phone.Screen.Tap("No messages to read");

            Assert.True(phone.Screen.WaitFor("You have no new messages"));
            // The empty state hides the link to the full inbox.
            Assert.DoesNotContain("View all messages", phone.Screen.Text);
        }

        /// <summary>The given row titles in the order the page shows them.</summary>
        private static string[] Rows(string text, params string[] titles) =>
            text.Split('\n').Select(l => l.Trim('-', ' ', '[', ']')).Where(l => titles.Any(l.StartsWith)).ToArray();

        /// <summary>Whether the school-post row with the title shows its unread dot.</summary>
        private static bool Dotted(string text, string title)
        {
            var lines = text.Split('\n');
            // For a title, the row line is "- [title]" and an unread row has "- [●]" on the line
            // before it. If the title is missing, IndexOf gives -1 and the index -2 throws.
            return lines[Array.IndexOf(lines, "- [" + title + "]") - 1] == "- [●]";
        }

        /// <summary>The font of the list row label showing the text on the page shown.</summary>
        private static FontAttributes FontOf(string text) => Handset.Run(() =>
        {
            // Expects the visible page to be a ContentPage whose content is a StackLayout holding
            // exactly one ListView; any other shape throws.
            var list = ((StackLayout)((ContentPage)Handset.VisiblePage).Content).Children.OfType<ListView>().Single();
            // TemplatedItems gives the row cells, so each ViewCell's view can be searched for its
            // labels.
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            // Single needs exactly one label with this text across all rows; a duplicate title
            // throws.
            return Enumerable.Range(0, rows.Count).Select(i => ((ViewCell)rows[i]).View).OfType<Layout<View>>()
                .SelectMany(v => v.Children).OfType<Label>().Single(l => l.Text == text).FontAttributes;
        });

        /// <summary>The target of a session URL carrying the app's token, else fails.</summary>
        private static string SignedInTarget(Uri uri, string secret)
        {
            // GetLeftPart drops the query, so only the scheme, host and path are compared with the
            // session endpoint.
            Assert.Equal("https://oakfield.schools.example/login/api/getsession", uri.GetLeftPart(UriPartial.Path));
            // Each pair is split at its first '=' only, so a value that itself holds '=' stays
            // whole before UrlDecode restores the original target.
            var query = uri.Query.TrimStart('?').Split('&').Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => WebUtility.UrlDecode(p[1]));
            Assert.Equal(secret, query["ffauth_secret"]);
            return query["prelogin"];
        }

        private static T Read<T>(Phone phone, Func<SchoolData, T> read)
        {
            // Locks the same phone.Server.Data object that the tests' writes lock, so reads do not
            // interleave with those writes.
            lock (phone.Server.Data)
            {
                return read(phone.Server.Data);
            }
        }

    }
}
