using System;
using AndroidDevice;
using Autofac;
using System.Linq;
using System.Threading.Tasks;
using Caltalia.XF.Helpers;
using Stubs.Phone;
using Stubs.School;
using Xunit;

// The app's state (Xamarin.Forms, the data folder) is process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Caltalia.Tests.App
{
    /// <summary>
    /// Starts the phone example with the app on a fresh data folder against its own school server
    /// stand-in, and takes a new user to the places the tests start from.
    /// </summary>
    internal static class Session
    {
        /// <summary>The app launched on a phone that has never run it.</summary>
        public static async Task<Phone> LaunchedAsync()
        {
            var phone = await Phone.StartAsync();
            phone.Launch();
            return phone;
        }

        /// <summary>Past the consent screen, on the school code page.</summary>
        public static async Task<Phone> AtSchoolCodeAsync()
        {
            var phone = await LaunchedAsync();
            phone.Screen.Tap("同意");
            Assert.True(phone.Screen.WaitFor("School Code"));
            return phone;
        }

        /// <summary>
        /// Signed in as the server's parent (the school changed first, if asked), with the first
        /// sync finished, on the dashboard.
        /// </summary>
        public static async Task<Phone> SignedInAsync(Action<SchoolData> change = null)
        {
            var phone = await AtSchoolCodeAsync();
            lock (phone.Server.Data)
            {
                change?.Invoke(phone.Server.Data);
            }
            phone.Screen.Type("School Code", phone.Server.SchoolCode, submit: true);
            Assert.True(phone.Screen.WaitFor("Sign in as " + phone.Server.Data.Parent.Name));
            var synced = SyncFinished();
            phone.Screen.Tap("Sign in as " + phone.Server.Data.Parent.Name);
            await synced.WaitAsync(TimeSpan.FromSeconds(30));
            Assert.True(phone.Screen.WaitFor("Tasks overdue"));
            phone.Screen.Settle();
            return phone;
        }

        /// <summary>The lines of a screen's text without brackets, row marks and blank lines.</summary>
        public static string[] Lines(string text) => text.Split('\n').Select(l => l.Trim().TrimStart('-', ' ').Trim('[', ']')).Where(l => l != "").ToArray();

        /// <summary>Checks until the check holds (true) or 20 s pass (false).</summary>
        public static async Task<bool> Eventually(Func<Task<bool>> check)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!await check())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                await Task.Delay(100);
            }
            return true;
        }

        /// <summary>A service of the app now running.</summary>
        public static T Resolve<T>() => Handset.Run(() => Caltalia.NET.App.Instance.Container.Resolve<T>());

        /// <summary>Completes when the app's next sync finishes.</summary>
        public static Task SyncFinished()
        {
            var finished = new TaskCompletionSource();
            var subscriber = new object();
            var messaging = new MessagingHelper();
            messaging.Subscribe(subscriber, "SyncFinished", () =>
            {
                messaging.Unsubscribe(subscriber, "SyncFinished");
                finished.TrySetResult();
            });
            return finished.Task;
        }
    }
}
