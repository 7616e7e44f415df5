/*
 * Walks a new install from launch through the consent screen, the school code page and sign-in to
 * the first sync. Along the way it checks the screen text, files in the phone's data folder, the
 * app's container and the saved token. Session supplies the starting points: LaunchedAsync for a
 * never-run app, AtSchoolCodeAsync past consent, and SignedInAsync on the dashboard. Quit followed
 * by Launch restarts the app on the same data folder, which is how the tests check what survives a
 * restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using AndroidDevice;
using Caltalia.NET.Repositories;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.XF.Helpers;
using Xamarin.Forms;
using Xunit;

using static Caltalia.Tests.App.Session;

namespace Caltalia.Tests.App
{
    /// <summary>
    /// A new user's first run, from the consent screen to the dashboard, through MainActivity.
    /// </summary>
    public class FirstRunTests
    {
        [Fact]
        public async Task ConsentScreenDeclinesShowsItsPagesAndAccepts()
        {
            await using var phone = await Session.LaunchedAsync();
            // The consent choice is kept in settings.config. The test checks that the file is
            // absent after declining and holds a single setting after accepting.
            var settings = Path.Combine(phone.DataFolder, "settings.config");
            // Going to the background and back keeps the consent screen: there is no app to sync yet.
            Handset.Pause();
            Handset.Resume();

            phone.Screen.Tap("不同意");
            // Declining raises an alert; answering it returns to the consent screen without saving
            // anything.
            Assert.True(phone.Screen.WaitFor("!! alert"));
            phone.Screen.Answer("同意");
            Assert.True(phone.Screen.WaitFor("[用户协议]"));
            Assert.False(File.Exists(settings));

            phone.Screen.Tap("Caltalia Learning隐私政策");
            // Each link opens its bundled HTML page, and Back returns to the consent screen for
            // the next link.
            Assert.True(phone.Screen.WaitFor("CaltaliaChinesePrivacyPolicy.htm"));
            phone.Screen.Back();
            phone.Screen.Tap("用户协议");
            Assert.True(phone.Screen.WaitFor("CaltaliaChineseTermsConditions.htm"));
            phone.Screen.Back();

            phone.Screen.Tap("同意");
            Assert.True(phone.Screen.WaitFor("School Code"));
            // Accepting writes exactly this key and value and nothing else.
            Assert.Equal("ChinesePrivacyPolicyAccepted=true", File.ReadAllText(settings));
        }

        [Fact]
        public async Task AcceptedAppResolvesEveryRegistrationAndStartsWithoutConsent()
        {
            await using var phone = await Session.AtSchoolCodeAsync();

            Handset.Run(() =>
            {
                // Resolving every typed service on the UI thread shows that each registration in
                // the container can be built.
                var container = Caltalia.NET.App.Instance.Container;
                var services = container.ComponentRegistry.Registrations.SelectMany(r => r.Services).OfType<TypedService>();
                foreach (var service in services)
                {
                    // The parameters the app's own resolves pass (ILoginPage, ITaskFilterSelectionPage).
                    Assert.NotNull(container.Resolve(service.ServiceType, new TypedParameter(typeof(bool), false), new TypedParameter(typeof(BaseFilterHeaderModel), new FilterHeaderModel())));
                }
            });

            // After acceptance, a restart skips consent and opens the school code page directly.
            phone.Quit();
            phone.Launch();
            Assert.True(phone.Screen.WaitFor("School Code"));
            Assert.DoesNotContain("同意", phone.Screen.Text);
        }

        [Fact]
        public async Task SchoolCodePageRejectsBadCodesAndSaysWhenOffline()
        {
            await using var phone = await Session.AtSchoolCodeAsync();

            // Each code is tried on a fresh page, which shows no error until the code is refused.
            void Refused(string code)
            {
                phone.Quit();
                phone.Launch();
                Assert.True(phone.Screen.WaitFor("School Code"));
                Assert.DoesNotContain("Check your school code", phone.Screen.Text);
                phone.Screen.Type("School Code", code, submit: true);
                Assert.True(phone.Screen.WaitFor("Check your school code"));
            }
            // Three refusals follow: an empty code, an unknown code, and the real code while the
            // server marks the school disabled.
            Refused("");
            Refused("nowhere");
            // Enabled is changed under the data lock, as every write to the server's data in these
            // tests is.
            lock (phone.Server.Data)
            {
                phone.Server.Data.Enabled = false;
            }
            Refused("oakfield");
            lock (phone.Server.Data)
            {
                phone.Server.Data.Enabled = true;
            }

            // Going offline replaces the school code page with the offline page, and coming back
            // online restores it.
            Handset.Online = false;
            Assert.True(phone.Screen.WaitFor("You're Offline"));
            Assert.DoesNotContain("School Code", phone.Screen.Text);
            Handset.Online = true;
            Assert.True(phone.Screen.WaitFor("School Code"));

            // The upper-case code is accepted, so matching the school code does not depend on
            // case.
            phone.Screen.Type("School Code", "OAKFIELD", submit: true);
            Assert.True(phone.Screen.WaitFor("Sign in as Helen Lee"));
        }

        [Fact]
        public async Task SigningInSavesTheTokenAndSetsUpTheAppWhileTheFirstSyncRuns()
        {
            await using var phone = await Session.AtSchoolCodeAsync();
            phone.Screen.Type("School Code", "oakfield", submit: true);
            // The code leads to the server's login page in the web view.
            Assert.True(phone.Screen.WaitFor("(web) https://oakfield.schools.example/Login/api/loginui"));

            string whileSyncing = null;
            var messaging = new MessagingHelper();
            // Read after the dashboard's own handler, which this one precedes, has shown its overlay.
            messaging.Subscribe(this, "SyncStarted", () => Device.BeginInvokeOnMainThread(() => Device.BeginInvokeOnMainThread(() => whileSyncing = phone.Screen.Text)));
            // Subscribing before the tap means the end of the first sync cannot be missed.
            var synced = Session.SyncFinished();
            phone.Screen.Tap("Sign in as Helen Lee");
            await synced.WaitAsync(TimeSpan.FromSeconds(30));

            // If SyncStarted never fired, whileSyncing is still null here and this check fails.
            Assert.Contains("Setting up your app", whileSyncing);
            // The saved token must match the server's only token and hold the user's id and the
            // school's host.
            var token = await Resolve<ITokenRepository>().FetchAsync();
            Assert.Equal(phone.Server.Data.Tokens.Single().Secret, token.Secret);
            Assert.Equal(("U1001", "oakfield.schools.example"), (token.UserGuid, token.BaseUrl));
            Assert.True(phone.Screen.WaitFor("Tasks overdue"));
        }

        [Fact]
        public async Task QuittingAndStartingAgainOpensTheDashboardWithoutSigningIn()
        {
            await using var phone = await Session.SignedInAsync();

            // The saved token lets the restarted app open the dashboard with no sign-in step.
            phone.Quit();
            phone.Launch();
            Assert.True(phone.Screen.WaitFor("Tasks overdue"));
            Assert.DoesNotContain("Sign in", phone.Screen.Text);
        }
    }
}
