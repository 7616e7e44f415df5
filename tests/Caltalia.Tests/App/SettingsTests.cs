/*
 * Opens each entry of the settings page from a signed-in dashboard and checks its effect. The
 * effects checked are the browser address, the mail handed to the phone, the pages shown, the
 * culture and activity after a language change, and what log-out removes on the phone and the
 * server. AtSettingsAsync is the shared starting point. Tests that change process-wide Handset or
 * ResourceHelper state put it back in finally, so later tests start from the defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidDevice;
using Caltalia.NET.Helpers;
using Caltalia.NET.Repositories;
using Stubs.Phone;
using Xamarin.Essentials;
using Xunit;

using static Caltalia.Tests.App.Session;

namespace Caltalia.Tests.App
{
    /// <summary>
    /// The settings entries a signed-in user opens from the dashboard's Settings card, through MainActivity.
    /// </summary>
    public class SettingsTests
    {
        private static async Task<Phone> AtSettingsAsync()
        {
            var phone = await Session.SignedInAsync();
            phone.Screen.Tap("Settings");
            // Log Out, at the end of the list, marks the settings page as loaded.
            Assert.True(phone.Screen.WaitFor("- [Log Out]"));
            return phone;
        }

        [Fact]
        public async Task HelpOpensTheHelpSiteInTheBrowser()
        {
            await using var phone = await AtSettingsAsync();

            phone.Screen.Tap("Help");
            phone.Screen.Tap("Go to Help Site");

            // The help link is checked as the most recent URI the phone was asked to open.
            Assert.Equal(new Uri("http://helpcentre.renvatix.com/parents/app/android"), Handset.OpenedUris.Last());
        }

        [Fact]
        public async Task FeedbackMailsTheDeviceDetailsAndLogsOnceThenShowsTheAddressWithoutAMailApp()
        {
            await using var phone = await AtSettingsAsync();
            var crashLog = Path.Combine(phone.DataFolder, "crash.log");
            var backup = Path.Combine(phone.DataFolder, "Caltalia.log.backup");
            // Both extra log files exist before the first mail, so that mail must attach them and
            // then delete them.
            File.WriteAllText(crashLog, "crash");
            File.WriteAllText(backup, "old log");
            phone.Screen.Tap("Send Feedback");

            // The count is taken after the first tap, so the next tap's mail is counted alone.
            var mails = Handset.Emails.Count;
            phone.Screen.Tap("Send Feedback");
            Assert.True(Handset.WaitUntil(() => Handset.Emails.Count == mails + 1, TimeSpan.FromSeconds(10)));
            var mail = Handset.Emails.Last();
            Assert.Equal(new[] { "support@app-helpdesk.example" }, mail.To);
            Assert.Equal("Caltalia for Parents " + AppInfo.VersionString + " app feedback", mail.Subject);
            Assert.Contains("School Name: Oakfield School", mail.Body);
            Assert.Contains("App PackageName: " + AppInfo.PackageName, mail.Body);
            var files = new[] { "Caltalia.db", "Caltalia.log", "crash.log", "Caltalia.log.backup" };
            // The attachments are the database and the current log, then the two extra files, in
            // that order.
            Assert.Equal(files.Select(f => Path.Combine(phone.DataFolder, f)), mail.Attachments);
            Assert.False(File.Exists(crashLog) || File.Exists(backup));

            phone.Screen.Tap("Send Feedback");
            Assert.True(Handset.WaitUntil(() => Handset.Emails.Count == mails + 2, TimeSpan.FromSeconds(10)));
            // The next mail finds the extra files gone and attaches only the first two.
            Assert.Equal(files.Take(2).Select(f => Path.Combine(phone.DataFolder, f)), Handset.Emails.Last().Attachments);

            // Without a mail app the address is shown on screen instead; HasMailApp is
            // process-wide, so it is reset in finally.
            Handset.HasMailApp = false;
            try
            {
                phone.Screen.Tap("Send Feedback");
                Assert.True(phone.Screen.WaitFor("<: support@app-helpdesk.example>"));
            }
            finally
            {
                Handset.HasMailApp = true;
            }
        }

        [Fact]
        public async Task LegalShowsTheBundledPrivacyPolicy()
        {
            await using var phone = await AtSettingsAsync();

            phone.Screen.Tap("Legal and Privacy");

            // The bundled policy appears in the web view with about:blank as its address.
            Assert.True(phone.Screen.WaitFor("(web) about:blank \"Caltalia Learning隐私政策\""));
        }

        [Fact]
        public async Task AppVersionShowsTheNameAndTheDevicesVersion()
        {
            await using var phone = await AtSettingsAsync();

            phone.Screen.Tap("App Version");

            Assert.Equal("== App Version ==\nCaltalia for Parents\nv" + AppInfo.VersionString, phone.Screen.Text);
        }

        [Fact]
        public async Task LanguageAsksBeforeItSetsTheLanguageAndRestarts()
        {
            // The culture is saved before sign-in and restored in finally, because an accepted
            // change outlasts this test.
            var before = ResourceHelper.CurrentCulture;
            await using var phone = await AtSettingsAsync();
            try
            {
                // Keeping the activity lets the test check that a new one replaces it after OK.
                var activity = Handset.CurrentActivity;
                phone.Screen.Tap("Language");
                Assert.Equal("== Language ==\n- [English]", phone.Screen.Text);

                phone.Screen.Tap("English");
                Assert.True(phone.Screen.WaitFor("Are you sure you want to change language to English?"));
                phone.Screen.Answer("Cancel");
                // Cancel leaves the very same culture object in place.
                Assert.Same(before, ResourceHelper.CurrentCulture);

                phone.Screen.Tap("English");
                phone.Screen.Answer("OK");
                Assert.True(phone.Screen.WaitFor("Tasks overdue"));
                Assert.NotSame(activity, Handset.CurrentActivity);

                phone.Screen.Tap("Settings");
                phone.Screen.Tap("Language");
                // After the restart the list gains a second entry, L.
                Assert.Equal("== Language ==\n- [English]\n- [L]", phone.Screen.Text);
            }
            finally
            {
                ResourceHelper.CurrentCulture = before;
            }
        }

        [Fact]
        public async Task LogOutRevokesTheTokenClearsTheAppAndPendosVisitorAndStartsAgainAtConsent()
        {
            await using var phone = await AtSettingsAsync();

            // Log Out is tapped twice; the second tap acts on what the first one opens.
            phone.Screen.Tap("Log Out");
            phone.Screen.Tap("Log Out");

            // Log-out returns to the consent screen and deletes settings.config, so consent is
            // asked again.
            Assert.True(phone.Screen.WaitFor("同意"));
            Assert.False(File.Exists(Path.Combine(phone.DataFolder, "settings.config")));
            // The token reaches the server's list asynchronously, so the list is polled under its
            // lock until it is empty.
            Assert.True(Handset.WaitUntil(() => { lock (phone.Server.Data) { return phone.Server.Data.Tokens.Count == 0; } }, TimeSpan.FromSeconds(10)));
            // The most recent visitor recorded by the phone must have no id.
            Assert.True(Handset.WaitUntil(() => Handset.PendoVisitors.Last().VisitorId == null, TimeSpan.FromSeconds(10)));
            phone.Screen.Tap("同意");
            Assert.True(phone.Screen.WaitFor("School Code"));
            // After accepting again, the token repository holds no token.
            Assert.Null(await Resolve<ITokenRepository>().FetchAsync());
        }
    }
}
