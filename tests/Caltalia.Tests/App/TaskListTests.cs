/*
 * Drives a child's task list through a signed-in stub phone and checks the rows it shows against
 * the stub school server's data. Rows reads the settled screen text, starts a new row at each list
 * line equal to a server task title, and gathers the list lines after it. Titles keeps only the
 * first part of each row. Row builds a task's expected row from the same server data, so
 * expectations follow whatever titles, classes, setters and due dates the data holds. Filter wraps
 * the several taps a filter change takes, and TapTomsLabel reaches the second child's card, whose
 * labels repeat the first child's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidDevice;
using Stubs.Phone;
using Stubs.School;
using Xamarin.Forms;
using Xunit;

namespace Caltalia.Tests.App
{
    /// <summary>
    /// A child's task list (jobs 14-16, 20-23): opened from the dashboard, its tabs and badges,
    /// pull to refresh, filter and sort.
    /// </summary>
    public class TaskListTests
    {
        [Fact]
        public async Task OverdueDueAndAllTasksOpenTheChildsList()
        {
            await using var phone = await Session.SignedInAsync();

            // A plain tap lands on the first child's card, while the second child's card is
            // reached through TapTomsLabel.
            phone.Screen.Tap("Tasks overdue");
            Assert.True(phone.Screen.WaitFor("== Ann's Tasks =="));
            Assert.Equal(new[] { "Persuasive letter" }, Titles(phone));
            phone.Screen.Back();
            phone.Screen.Tap("Tasks due");
            // The due list keeps the overdue task as well as the one due today.
            Assert.Equal(new[] { "Fractions worksheet", "Persuasive letter" }, Titles(phone));
            phone.Screen.Back();
            TapTomsLabel(phone, "View all tasks");
            Assert.True(phone.Screen.WaitFor("== Tom's Tasks =="));
            // All four of the second child's tasks are shown in the list's default order.
            Assert.Equal(new[] { "Reading log", "History timeline", "Science quiz", "Plant cell diagram" }, Titles(phone));
        }

        [Fact]
        public async Task ToDoAndDoneTabsShowEachTaskWithItsBadge()
        {
            // A second chance at a task not yet due: TO DO turns to ↻ TO DO.
            await using var phone = await Session.SignedInAsync(data => data.Task("108").AddEvent("request-resubmission", "U2002", "U3001", DateTime.Now.AddHours(-1)));

            // On first opening the list shows To Do, with its rows in the default sort.
            phone.Screen.Tap("View all tasks");
            Assert.Equal(new[]
            {
                Row(phone, "102", "DUE TODAY"),
                Row(phone, "101", "OVERDUE"),
            }, Rows(phone));
            // Done lists done and marked tasks. A marked row adds the grade, the mark and the
            // percentage after its badge.
            phone.Screen.Tap("Done");
            Assert.Equal(new[]
            {
                Row(phone, "103", "DONE", "Ann Lee marked this as done"),
                Row(phone, "104", "MARKED", "Ann Lee received a mark, a grade and feedback", "B", "15/20", "75%"),
            }, Rows(phone));

            // The list opens on the tab last chosen: Tom has nothing done.
            phone.Screen.Back();
            TapTomsLabel(phone, "View all tasks");
            // Empty because the list reopened on Done.
            Assert.Empty(Rows(phone));
            phone.Screen.Tap("To Do");
            // The resubmission marker is its own line before TO DO. Task 105 is overdue, so
            // OVERDUE replaces TO DO but the resubmission note stays.
            Assert.Equal(new[]
            {
                Row(phone, "108", "↻", "TO DO", "Tom Lee has been asked to do this again"),
                Row(phone, "106", "EXCUSED", "TO DO"),
                Row(phone, "107", "TO DO"),
                Row(phone, "105", "OVERDUE", "Tom Lee has been asked to do this again"),
            }, Rows(phone));
        }

        [Fact]
        public async Task PullingTheListDownSyncsAndShowsTheSchoolsNewTask()
        {
            await using var phone = await Session.SignedInAsync();
            phone.Screen.Tap("View all tasks");
            // The lock keeps the server from reading the task list while the new task is added.
            lock (phone.Server.Data)
            {
                // The new task is set today, due in two days and sent to the first child, so it
                // belongs in that child's To Do list.
                var task = new SchoolTask { Id = "109", Title = "Poetry reading", SetterGuid = "U3001", SetDate = DateTime.Today, DueDate = DateTime.Today.AddDays(2), Classes = { "G7A" }, Recipients = { "U2001" } };
                task.AddEvent("set-task", "U2001", "U3001", DateTime.Now.AddMinutes(-1));
                phone.Server.Data.Tasks.Add(task);
            }

            // The wait is taken before the pull, so the sync's end cannot be missed.
            var synced = Session.SyncFinished();
            phone.Screen.Pull();
            // WaitAsync throws a TimeoutException if the sync has not finished within 30 seconds.
            await synced.WaitAsync(TimeSpan.FromSeconds(30));

            Assert.True(phone.Screen.WaitFor("Poetry reading"));
            // Due in two days, the new task comes before today's task and the overdue one.
            Assert.Equal(new[] { "Poetry reading", "Fractions worksheet", "Persuasive letter" }, Titles(phone));
            // The pull's refresh indicator must be turned off once the sync is done.
            Assert.False(Handset.Run(() => Handset.VisiblePage.Descendants().OfType<ListView>().Single().IsRefreshing));
        }

        [Fact]
        public async Task FilterNarrowsTheListAndClearBringsItBack()
        {
            // The teacher's setting of 101 has been read.
            await using var phone = await Session.SignedInAsync(data => data.Task("101").Events.Single().Read = true);
            phone.Screen.Tap("View all tasks");

            // Task 101 is read, so Unread leaves only 102 and Read leaves only 101.
            Filter(phone, "Read", "Unread");
            Assert.Equal(new[] { "Fractions worksheet" }, Titles(phone));
            Filter(phone, "Read", "Read");
            Assert.Equal(new[] { "Persuasive letter" }, Titles(phone));
            Filter(phone, "Read", "Clear");
            Assert.Equal(new[] { "Fractions worksheet", "Persuasive letter" }, Titles(phone));

            // Due-date options are single choices. Next 7 Days includes today's task but not the
            // overdue one.
            Filter(phone, "Due Date", "Past Due");
            Assert.Equal(new[] { "Persuasive letter" }, Titles(phone));
            Filter(phone, "Due Date", "Today");
            Assert.Equal(new[] { "Fractions worksheet" }, Titles(phone));
            Filter(phone, "Due Date", "Tomorrow");
            Assert.Empty(Titles(phone));
            Filter(phone, "Due Date", "Next 7 Days");
            Assert.Equal(new[] { "Fractions worksheet" }, Titles(phone));

            // Options of one group are or-ed, groups are and-ed.
            Filter(phone, "Due Date", "Clear");
            // Tapping two options of one group keeps the tasks that match either, here both.
            Filter(phone, "Class", "7A", "7 Maths");
            Assert.Equal(new[] { "Fractions worksheet", "Persuasive letter" }, Titles(phone));
            // Adding a second group narrows to the tasks that also match the setter.
            Filter(phone, "Set By", "Ms Khan");
            Assert.Equal(new[] { "Fractions worksheet" }, Titles(phone));
            // Tapping 7 Maths again deselects it, leaving 7A and that setter, which no task
            // matches together.
            Filter(phone, "Class", "7 Maths");
            Assert.Empty(Titles(phone));

            phone.Screen.Tap("Filter");
            // The Filter page lists each group followed by its chosen options.
            Assert.True(phone.Screen.WaitFor("- [Class]\n- [7A]\n- [Set By]\n- [Ms Khan]"));
            phone.Screen.Tap("Clear All");
            phone.Screen.Back();
            Assert.Equal(new[] { "Fractions worksheet", "Persuasive letter" }, Titles(phone));

            phone.Screen.Tap("Done");
            // The Marks filter is tried on the Done tab, where the marked and unmarked done tasks
            // are.
            Filter(phone, "Marks", "Marked");
            Assert.Equal(new[] { "Algebra test" }, Titles(phone));
            Filter(phone, "Marks", "Unmarked");
            Assert.Equal(new[] { "Book review" }, Titles(phone));
            Filter(phone, "Marks", "Clear");
            phone.Screen.Tap("To Do");

            // The filter stays while the parent turns to the other child.
            Filter(phone, "Set On", "Google Classroom");
            // None of the first child's to-do tasks is set on that platform.
            Assert.Empty(Titles(phone));
            phone.Screen.Back();
            TapTomsLabel(phone, "View all tasks");
            // Only the second child's quiz is set on that platform.
            Assert.Equal(new[] { "Science quiz" }, Titles(phone));
        }

        [Fact]
        public async Task SortOrdersByDueOrSetDateEitherWay()
        {
            await using var phone = await Session.SignedInAsync();
            TapTomsLabel(phone, "View all tasks");
            Assert.Equal(new[] { "Reading log", "History timeline", "Science quiz", "Plant cell diagram" }, Titles(phone));

            phone.Screen.Tap("Sort");
            // The sort sheet opens with due date, latest first, at the top, followed by the "L"
            // tick that marks the current choice.
            Assert.True(phone.Screen.WaitFor("- [Due Date (latest first)]\n- [L]\n- [Set Date"));
            phone.Screen.Tap("Due Date (earliest first)");
            // Earliest first reverses the default order.
            Assert.Equal(new[] { "Plant cell diagram", "Science quiz", "History timeline", "Reading log" }, Titles(phone));
            phone.Screen.Tap("Sort");
            phone.Screen.Tap("Set Date (earliest first)");
            // Set dates order the tasks differently from due dates, which shows that the sort key
            // changed.
            Assert.Equal(new[] { "Plant cell diagram", "History timeline", "Reading log", "Science quiz" }, Titles(phone));
            phone.Screen.Tap("Sort");
            phone.Screen.Tap("Set Date (latest first)");
            Assert.Equal(new[] { "Science quiz", "Reading log", "History timeline", "Plant cell diagram" }, Titles(phone));
            phone.Screen.Tap("Sort");
            // Close leaves the last chosen order in place.
            phone.Screen.Tap("Close");
            Assert.Equal(new[] { "Science quiz", "Reading log", "History timeline", "Plant cell diagram" }, Titles(phone));
        }

        /// <summary>
        /// Opens Filter, then the group, taps its options (or Clear) and goes back to the list.
        /// </summary>
        private static void Filter(Phone phone, string group, params string[] options)
        {
            // Each call starts from the list, so it can be repeated without leaving the Filter
            // page open.
            phone.Screen.Tap("Filter");
            // Tapping a group opens its own page of options.
            phone.Screen.Tap(group);
            foreach (var option in options)
            {
                phone.Screen.Tap(option);
            }
            // A group of one choice closes on the choice; one of many stays open.
            if (phone.Screen.Text.StartsWith("== Filter: "))
            {
                phone.Screen.Back();
            }
            // This final Back leaves the Filter page and returns to the list.
            phone.Screen.Back();
        }

        /// <summary>Taps the text on Tom's card, the second child's.</summary>
        private static void TapTomsLabel(Phone phone, string text)
        {
            Handset.Run(() =>
            {
                // ElementAt(1) takes the second matching label on the page, the second child's,
                // and throws if fewer than two match.
                var label = Handset.VisiblePage.Descendants().OfType<Label>().Where(l => l.Text == text).ElementAt(1);
                // Single requires the label to carry exactly one tap recognizer.
                label.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(label);
            });
            // Settling lets the list open before the caller reads it.
            phone.Screen.Settle();
        }

        /// <summary>The task titles the list shows, in order.</summary>
        private static string[] Titles(Phone phone) => Rows(phone).Select(r => r.Split(" | ")[0]).ToArray();

        /// <summary>
        /// Each row of the list as its lines joined with " | ", without the ticks drawn as a turned "L".
        /// </summary>
        private static string[] Rows(Phone phone)
        {
            // Titles are read from the server's data, so a row is recognised by its task's real
            // title.
            var titles = phone.Server.Data.Tasks.Select(t => t.Title).ToList();
            var rows = new List<List<string>>();
            // Only list lines, marked "- " in the settled screen text, are kept, with their square
            // brackets trimmed.
            foreach (var line in phone.Screen.Settle().Split('\n').Where(l => l.StartsWith("- ")).Select(l => l.Substring(2).Trim('[', ']')))
            {
                // A line equal to a task title starts a new row, and every line after it is added
                // to that row.
                if (titles.Contains(line))
                {
                    rows.Add(new List<string>());
                }
                // The tick drawn as a turned "L" is left out of each row.
                if (line != "L")
                {
                    rows.Last().Add(line);
                }
            }
            // Joining with " | " makes a row comparable as one string with Row's output.
            return rows.Select(r => string.Join(" | ", r)).ToArray();
        }

        /// <summary>A task's row as the server's data says it shows: title, class, setter, due date, then the badge.</summary>
        private static string Row(Phone phone, string id, params string[] badge)
        {
            var data = phone.Server.Data;
            var task = data.Task(id);
            // A task must have exactly one class and a due date. The date shows as a short weekday
            // followed by day/month/year.
            var lines = new[] { task.Title, data.Classes.Single(c => c.Guid == task.Classes.Single()).Name, "Set by " + data.Person(task.SetterGuid).Name, "Due " + task.DueDate.Value.ToString("ddd dd/MM/yyyy") };
            // The badge words follow the four fixed lines in the order the list shows them.
            return string.Join(" | ", lines.Concat(badge));
        }
    }
}
