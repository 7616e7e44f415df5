using Android.App;
using Android.OS;
using Autofac;
using Caltalia.NET;
using Caltalia.NET.Pages;
using Caltalia.XF.Android.Messaging;

namespace Parent.Android
{
    /// <summary>
    /// The launch activity. A tapped push notification starts it with the payload in the intent's
    /// extras; that notification waits in Notification until MainActivity.LoadApp offers it.
    /// </summary>
    [Activity(Label = "Parent", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        public static CaltaliaNotification Notification { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A launch from the home screen has no extras and leaves any pending notification.
            Bundle extras = Intent.Extras;
            if (extras != null && extras.GetString("type") != null)
            {
                Notification = new CaltaliaNotification
                {
                    Type = extras.GetString("type"),
                    PublicationId = extras.GetString("publicationId"),
                    BookmarkGuid = extras.GetString("bookmarkGuid")
                };
            }

            // The new MainActivity loads a new app over a running one, so the running one's
            // dashboard stops listening first, as App.RestartApp does; else it too would open
            // the notification, on pages it already shows.
            (Xamarin.Forms.Application.Current as App)?.Container.Resolve<IDashboardView>().Unsubscribe();
            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
