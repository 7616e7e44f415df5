/*
 * Drives a signed-in stub phone through a task's history page and checks what it shows against the
 * stub school server's data. Each test starts its own session with Session.SignedInAsync,
 * sometimes reshaping the server data first, then taps through Screen and reads back either its
 * text or the Xamarin.Forms view tree inside Handset.Run. Holding the lock on the server's data
 * keeps the server waiting, so a test can see an in-between state, such as a running download,
 * before it ends. Card finds an event's cell in the page's list by the event type of its bound
 * model, and TapInCard uses Card to aim taps at text that repeats across cards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Webkit;
using AndroidDevice;
using Caltalia.NET.ViewModels.Tasks;
using Stubs.Phone;
using Xamarin.Forms;
using Xunit;

using static Caltalia.Tests.App.Session;

namespace Caltalia.Tests.App
{
    /// <summary>
    /// A task's history (TaskResponsesPage), opened from a child's task list or the dashboard's
    /// resubmission notice: its cards, description, attachments, sent files, rubric and links.
    /// </summary>
    public class TaskHistoryTests
    {
        /// <summary>
        /// Upper bound for each Handset.WaitUntil poll on things the app does away from the screen,
        /// such as opened files, toasts and server reads. WaitUntil's false result is turned into a
        /// failure by the Assert.True around it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        [Fact]
        public async Task TaskRowOpensTheHistoryWithItsDescriptionAndAttachmentsThatDownloadAndOpen()
        {
            // await using disposes the session when the test ends, even when an assertion fails.
            await using var phone = await Session.SignedInAsync();
            phone.Screen.Tap("View all tasks");
            // While the server waits, the attachment shows as downloading.
            lock (phone.Server.Data)
            {
                // The tap and the first wait both happen inside the lock. Released earlier, the
                // download could finish before "Downloading" is ever seen.
                phone.Screen.Tap("Fractions worksheet");
                Assert.True(phone.Screen.WaitFor("Downloading"));
            }
            // Once the lock is released the server answers, and the same card must reach its
            // finished state.
            Assert.True(phone.Screen.WaitFor("Downloaded"));

            // The filter drops the assessment-type label and the set date three days back. What is
            // left pins down card order, the due date as weekday, day and full month name, the
            // description's web view line with an empty title, and the attachment with its state.
            Assert.Equal(new[] { "== Fractions worksheet ==", "Ms Khan set a task:", "Fractions worksheet", "Due:", DateTime.Today.ToString("dddd d MMMM"), "(web) file:///android_asset/ \"\"", "fractions-sheet.txt", "Downloaded", "Fractions help" },
                Lines(phone.Screen.Text).Where(l => l != "Assessment Type:" && l != DateTime.Today.AddDays(-3).ToString("ddd dd MMM")));
            // The description's web view holds the task's HTML in the app's editor page.
            var description = Handset.Run(() => Card("set-task").Descendants().OfType<WebView>().Select(w => w.Source).OfType<HtmlWebViewSource>().Single().Html);
            // The description is wrapped in a whole page, which the body tag shows, with the
            // task's paragraph inside it.
            Assert.Contains("<body>", description);
            Assert.Contains("<p>Do questions 1 to 10 of the sheet.</p>", description);

            // The downloaded copy is stored in the phone's data folder under a name built from the
            // task id, a number and the file name, and it must match the server's bytes exactly.
            var path = Path.Combine(phone.DataFolder, "102-5-fractions-sheet.txt");
            Assert.Equal(phone.Server.Data.Task("102").Files[0].Content, File.ReadAllBytes(path));
            phone.Screen.Tap("fractions-sheet.txt");
            // OpenedFiles records each path the app asked the device to open, so this confirms the
            // tap handed over the stored copy.
            Assert.True(Handset.WaitUntil(() => Handset.OpenedFiles.Contains(path), Wait));

            // Counting the toasts first lets the check look only at toasts raised by this tap.
            var toasts = Handset.Toasts.Count;
            // With text/plain no longer openable, the same tap must fall back to a toast. Handset
            // is static and shared, so the finally block puts the type back for later tests.
            Handset.OpenableMimeTypes.Remove("text/plain");
            try
            {
                phone.Screen.Tap("fractions-sheet.txt");
                Assert.True(Handset.WaitUntil(() => Handset.Toasts.Count > toasts, Wait));
                Assert.Equal(new[] { "This file cannot be opened by your device" }, Handset.Toasts.Skip(toasts));
            }
            finally
            {
                Handset.OpenableMimeTypes.Add("text/plain");
            }

            // The page opens signed in even when the web view's own session has gone.
            CookieManager.Instance.RemoveAllCookie();
            // The page attachment opens in a web view, which the screen text shows by its address
            // and quoted page title.
            phone.Screen.Tap("Fractions help");
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/page.aspx?id=7 \"Fractions help\""));
        }

        [Fact]
        public async Task ResubmissionNoticeOpensThatTaskWhoseSentFileOpensAndWhichIsThenRead()
        {
            await using var phone = await Session.SignedInAsync();
            // The data object is kept so that the later poll locks the same object the server
            // uses.
            var data = phone.Server.Data;
            lock (data)
            {
                // The dashboard notice goes straight to the task's history, without passing
                // through the task list.
                phone.Screen.Tap("Mr Brook has asked Tom to do a task again.");
                Assert.True(phone.Screen.WaitFor("Downloading"));
            }
            Assert.True(phone.Screen.WaitFor("Downloaded"));
            // The filter keeps only the header, lines naming the teacher, the child or the file,
            // the download state and the request's words, so the check covers card order without
            // dates.
            Assert.Equal(new[] { "== Plant cell diagram ==", "Mr Brook set a task:", "Tom Lee sent a file.", "cell-diagram.png", "Downloaded", "Mr Brook requested resubmission:", "\"Please label the nucleus.\"" },
                Lines(phone.Screen.Text).Where(l => l.StartsWith("==") || l.Contains("Mr Brook") || l.Contains("Tom Lee") || l.Contains("cell-diagram") || l.Contains("Download") || l.Contains("nucleus")));

            // A file the child sent is stored under a name with its own "EV-" prefix, apart from
            // the task's attachments.
            var path = Path.Combine(phone.DataFolder, "EV-105-2-9-cell-diagram.png");
            phone.Screen.Tap("cell-diagram.png");
            Assert.True(Handset.WaitUntil(() => Handset.OpenedFiles.Contains(path), Wait));
            // Events[1] is the file-sending event, second in the history after the setting of the
            // task.
            Assert.Equal(data.Task("105").Events[1].File.Content, File.ReadAllBytes(path));

            // Seen once, the request is read here and on the server, and the notice goes.
            phone.Screen.Back();
            // Waiting for dashboard text confirms the back navigation has finished before the
            // notice is looked for.
            Assert.True(phone.Screen.WaitFor("Tasks overdue"));
            Assert.DoesNotContain("has asked Tom", phone.Screen.Settle());
            // The server's read flags change asynchronously, so the check polls. It takes the lock
            // on each try so the events are never read while the server changes them.
            Assert.True(Handset.WaitUntil(() => { lock (data) { return data.Task("105").Events.All(e => e.Read); } }, Wait));
        }

        [Fact]
        public async Task MarkedTaskShowsItsMarkAndRubricWithTheChosenLevelsAndOpensItsQuestions()
        {
            await using var phone = await Session.SignedInAsync();
            phone.Screen.Tap("View all tasks");
            // Marked tasks are listed under the Done tab.
            phone.Screen.Tap("Done");
            phone.Screen.Tap("Algebra test");
            Assert.True(phone.Screen.WaitFor("Ms Khan added a mark and a grade:"));
            var text = phone.Screen.Text;
            // Only the text before the mark card is searched, so "Mark Out Of" has to come from
            // the task's own details.
            Assert.Contains("Mark Out Of", text.Split("Ms Khan added")[0]);
            // Joining the lines checks that comment, grade, mark and percentage follow each other
            // in that order: 15 of 20 shows as 75%.
            Assert.Contains("\"Good work on the equations.\"\nB\n15/20\n75%", string.Join("\n", Lines(text)));

            // "View Success Criteria" can appear in more than one card, so the tap is aimed at the
            // mark card.
            TapInCard(phone, "mark-and-grade", "View Success Criteria");
            // The rubric page lists the overall result first, then a grid: the level headings,
            // then for each criterion its name, its three level texts, its mark and its feedback.
            Assert.Equal(new[] { "== Success Criteria ==", "Close", "Overall Mark", "B", "15/20", "75%", "Overall Feedback", "\"Good work on the equations.\"", "Algebra test rubric", "Success Criteria",
                "Developing", "Secure", "Excelling", "Mark", "Method", "Feedback", "Few steps shown", "Most steps shown", "Every step shown", "8", "Clear working.",
                "Accuracy", "Many slips", "Some slips", "No slips", "7", "Check your signs." }, Lines(phone.Screen.Text));
            // One cell is chosen per criterion, and they are returned in page order.
            Assert.Equal(new[] { "Most steps shown", "Some slips" }, ChosenLevels());

            phone.Screen.Tap("Close");
            Assert.True(phone.Screen.WaitFor("== Algebra test =="));
            // Removing the cookies again checks the question link the same way the first test
            // checks the page attachment.
            CookieManager.Instance.RemoveAllCookie();
            phone.Screen.Tap("Complete the Question");
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/page.aspx?id=55 \"Algebra test questions\""));
        }

        [Fact]
        public async Task GradeOnlyRubricMarkShowsItsChosenLevels()
        {
            // The mark is cleared from the mark-and-grade event, so that card carries a grade and
            // no mark.
            await using var phone = await Session.SignedInAsync(data => data.Task("104").Events.Single(e => e.Type == "mark-and-grade").Mark = null);
            phone.Screen.Tap("View all tasks");
            phone.Screen.Tap("Done");
            phone.Screen.Tap("Algebra test");
            Assert.True(phone.Screen.WaitFor("Ms Khan added a mark and a grade:"));

            TapInCard(phone, "mark-and-grade", "View Success Criteria");
            Assert.True(phone.Screen.WaitFor("== Success Criteria =="));
            // The chosen rubric cells must still be highlighted without a mark.
            Assert.Equal(new[] { "Most steps shown", "Some slips" }, ChosenLevels());
        }

        [Fact]
        public async Task EachEventGetsItsOwnCardInOrderAndItsLinksOpen()
        {
            await using var phone = await Session.SignedInAsync(data =>
            {
                // Task 101 starts with only its set-task event, so the added events take indexes 1
                // to 13 in array order.
                var task = data.Task("101");
                // Events start six days back at 08:00 and are one hour apart, so their times
                // follow their places in the array.
                var day = DateTime.Today.AddDays(-6);
                var events = new[]
                {
                    ("edit-task", "U3001"), ("comment", "U3001"), ("mark-as-done", "U2001"), ("mark-as-undone", "U2001"),
                    ("confirm-task-is-complete", "U3001"), ("mark-and-grade", "U3001"), ("send-reminder", "U3001"), ("archive-task", "U3001"),
                    ("unarchive-task", "U3001"), ("confirm-student-is-excused", "U3001"), ("confirm-student-is-unexcused", "U3001"),
                    ("revert-task-to-to-do", "U3001"), ("request-resubmission", "U3001"),
                };
                for (var i = 0; i < events.Length; i++)
                {
                    // Every event is for the same child. The second value is the author: the
                    // child's own id for marking done or undone, and the teacher's id otherwise.
                    task.AddEvent(events[i].Item1, "U2001", events[i].Item2, day.AddHours(8 + i));
                }
                // Events[2] is the comment, following set-task at 0 and edit-task at 1.
                task.Events[2].Message = "See https://oakfield.schools.example/page.aspx?id=7 first.";
                // Events[6] is mark-and-grade. A mark of 57 out of 100 shows as "57/100" and
                // "57%".
                task.Events[6].Mark = 57;
                task.Events[6].OutOf = 100;
            });

            // The last event added is a resubmission request, which raises this notice on the
            // dashboard.
            phone.Screen.Tap("Mr Price has asked Ann to do a task again.");
            Assert.True(phone.Screen.WaitFor("== Persuasive letter =="));
            // The filter keeps each card's header, quoted messages, marks and percentages, and
            // lines starting "mark-". That last case is how an event with no wording of its own
            // shows its raw type.
            var headers = Lines(phone.Screen.Text).Where(l => l.StartsWith("Mr Price") || l.StartsWith("Ann Lee") || l.StartsWith("mark-") || l.StartsWith("\"") || Regex.IsMatch(l, @"^\d+/\d+$|%$")).ToArray();
            // The comment's link shows inside square brackets within the quoted message.
            Assert.Equal(new[]
            {
                "Mr Price set a task:", "Mr Price edited the task.", "Mr Price added a comment:", "\"See [https://oakfield.schools.example/page.aspx?id=7] first.\"",
                "Ann Lee marked this as Done.", "mark-as-undone", "Mr Price confirmed this task is complete.", "Mr Price added a mark:", "57/100", "57%",
                "Mr Price sent a reminder.", "Mr Price archived the task.", "Mr Price unarchived the task.", "Mr Price excused Ann Lee.", "Mr Price unexcused Ann Lee.",
                "Mr Price reverted this task to To Do", "Mr Price requested resubmission:",
            }, headers);

            // Counting the opened URIs first lets the check see only the one opened by this tap.
            var opened = Handset.OpenedUris.Count;
            phone.Screen.Tap("https://oakfield.schools.example/page.aspx?id=7");
            // A link inside a message is handed to the device as a URI, unlike a page attachment,
            // which opens in the web view.
            Assert.Equal(new[] { new Uri("https://oakfield.schools.example/page.aspx?id=7") }, Handset.OpenedUris.Skip(opened));
        }

        /// <summary>
        /// The texts of the rubric cells shown as chosen (highlighted) on the page shown.
        /// </summary>
        private static string[] ChosenLevels() => Handset.Run(() => Handset.VisiblePage.Descendants().OfType<Frame>()
            .Where(f => f.BackgroundColor == Color.FromRgb(214, 234, 248)).Select(f => ((Label)f.Content).Text).ToArray());

        /// <summary>
        /// The card of the history's first event of that type (on the main thread).
        /// </summary>
        private static View Card(string eventType)
        {
            // Single requires exactly one list on the visible page.
            var list = Handset.VisiblePage.Descendants().OfType<ListView>().Single();
            // Cells are taken from the list's templated items and matched on the bound model's
            // event type. First picks the earliest matching card and throws if there is none.
            return ((ITemplatedItemsView<Cell>)list).TemplatedItems.OfType<ViewCell>().First(c => ((TaskResponseModel)c.BindingContext).EventType == eventType).View;
        }

        /// <summary>
        /// Taps the text in the card of that event, where the same text shows in other cards too.
        /// </summary>
        private static void TapInCard(Phone phone, string eventType, string text)
        {
            Handset.Run(() =>
            {
                // Finds the label with exactly that text inside the card, then walks up its
                // parents until a view carries a tap recognizer, because the handler may sit on a
                // container rather than the label.
                Element view = Card(eventType).Descendants().OfType<Label>().First(l => l.Text == text);
                while (!((View)view).GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    view = view.Parent;
                }
                ((View)view).GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped((View)view);
            });
            // Settling after the main-thread tap lets the screen update before the caller reads
            // it.
            phone.Screen.Settle();
        }
    }
}
