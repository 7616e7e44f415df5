/*
 * Checks the planner page: the day's tasks and lessons as they appear in the screen dump, the
 * lesson colours from the page's view model, and moving between days with the arrows, swipes and
 * the calendar picker. OpenPlanner reaches the page through the toolbar or its More menu and
 * returns the settled text. Day headings other than Today, Tomorrow and Yesterday come from the
 * app's own DateTimeFriendly, so the expected strings follow its formatting.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AndroidDevice;
using Caltalia.NET.Helpers;
using Caltalia.NET.ViewModels.Timetable;
using Stubs.Phone;
using Stubs.School;
using Xunit;

namespace Caltalia.Tests.App
{
    /// <summary>
    /// The planner (job 45): a day's lessons and tasks, and changing the day.
    /// </summary>
    public class PlannerTests
    {
        /// <summary>
        /// The single message the planner shows for a day with no tasks and no lessons.
        /// </summary>
        private const string EmptyDay = "For today, there are no tasks due or set, and nothing in the timetable.";

        [Fact]
        public async Task ShowsTodaysLessonsInClassColoursWithTeacherRoomAndTasks()
        {
            await using var phone = await Session.SignedInAsync();

            var screen = OpenPlanner(phone);

            // Tasks come before lessons, and a gap without a lesson is shown with its time between
            // lessons.
            Assert.Contains("Today\n[NavRight.png]\nTasks due today\nFractions worksheet", screen);
            Assert.Contains("Tasks set today\nNo tasks set today\nLessons today\nEnglish\n09:00 - 10:00\nMr Price\nE1\nMaths", screen);
            Assert.Contains("No lesson in the timetable\n11:00 - 11:15\nHistory", screen);
            // Colours come from the view model rather than the dump. ToHex gives #AARRGGBB, so
            // Substring(3) drops the '#' and the alpha; for example #FF5DADE2 becomes 5DADE2.
            var lessons = Handset.Run(() => ((ITimetablePageModel)Handset.VisiblePage.BindingContext).Timetable);
            Assert.Equal(new[] { ("English", "5DADE2"), ("Maths", "F39D31"), ("History", "7CB75B"), ("Science", "9B59B6") },
                lessons.Select(l => (l.Subject, l.Color.ToHex().Substring(3))));
        }

        [Fact]
        public async Task ArrowsSwipesAndTheDayPickerChangeTheDay()
        {
            await using var phone = await Session.SignedInAsync();
            OpenPlanner(phone);

            // NavRight.png moves one day forward; each right swipe moves one day back, so two
            // swipes from tomorrow reach yesterday.
            phone.Screen.Tap("NavRight.png");
            Assert.True(phone.Screen.WaitFor("Tomorrow\n[NavRight.png]\nTasks due today\nNo tasks due today"));
            phone.Screen.Swipe("right");
            phone.Screen.Swipe("right");
            Assert.True(phone.Screen.WaitFor("Yesterday\n[NavRight.png]\nTasks due today\nPlant cell diagram"));
            Assert.True(phone.Screen.WaitFor("Tasks set today\nScience quiz"));
            // The same image turned 180° moves back a day, here to two days ago, whose heading is
            // the friendly date.
            phone.Screen.Tap("NavRight.png turned 180°");
            Assert.True(phone.Screen.WaitFor(Friendly(DateTime.Today.AddDays(-2)) + "\n[NavRight.png]\nTasks due today\nPersuasive letter"));

            // A lesson the first sync did not bring: the day is empty here, so it syncs itself.
            var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 15).AddMonths(1);
            lock (phone.Server.Data)
            {
                phone.Server.Data.Lessons.Add(new Lesson { Guid = "LDRAMA", ClassGuid = "G7A", TeacherGuid = "U3004", Subject = "Drama", Location = "Hall", Start = day.AddHours(9), End = day.AddHours(10) });
            }
            phone.Screen.Tap("Timetable.png");
            Assert.True(phone.Screen.WaitFor("== Calendar =="));
            // NavRight on the calendar moves to the next month, and tapping 15 picks the new
            // lesson's day.
            phone.Screen.Tap("NavRight");
            phone.Screen.Tap("15");
            Assert.True(phone.Screen.WaitFor("Drama"));
            Assert.Contains(Friendly(day) + "\n[NavRight.png]\nTasks due today\nNo tasks due today", phone.Screen.Settle());
            // The teacher is shown by name, although the lesson only gives a TeacherGuid.
            Assert.True(phone.Screen.WaitFor("Lessons today\nDrama\n09:00 - 10:00\nJo Head\nHall"));
            phone.Screen.Tap("NavRight.png");
            // The following day has nothing, so EmptyDay replaces all the sections.
            Assert.True(phone.Screen.WaitFor(Friendly(day.AddDays(1)) + "\n[NavRight.png]\n" + EmptyDay));
        }

        private static string Friendly(DateTime day) => new AppHelper().DateTimeFriendly(day);

        /// <summary>
        /// Taps Planner in the toolbar (through "More" when it is hidden there) and waits for the day.
        /// </summary>
        private static string OpenPlanner(Phone phone)
        {
            // Planner sits behind More on narrow screens, so More is tapped only when Planner is
            // missing from the dump.
            if (!phone.Screen.Text.Contains("[Planner]"))
            {
                phone.Screen.Tap("More");
            }
            phone.Screen.Tap("Planner");
            Assert.True(phone.Screen.WaitFor("Lessons today"));
            return phone.Screen.Settle();
        }
    }
}
