// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a Xamarin.Forms Application.
using System;
using System.Linq;
using AndroidDevice;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Shows the Application given to LoadApplication, and maps the activity's lifecycle onto
    /// it: the first start is its Start, a stop its Sleep, a later start its Resume. The back
    /// button goes to the page shown first.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _applicationStarted;
        private bool _started;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Makes the application current and shows its MainPage in place of any shown before.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            _applicationStarted = false;
            Application.Current = application;
            Screen.Show(application);
            if (_started)
            {
                StartApplication();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            _started = true;
            StartApplication();
        }

        protected override void OnStop()
        {
            base.OnStop();
            _started = false;
            _application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_application != null && Screen.Shown == _application)
            {
                Screen.Show(null);
            }
        }

        /// <summary>
        /// The top modal page or the MainPage handles the back button first; otherwise a modal
        /// page is popped, or the activity does what Android does.
        /// </summary>
        public override void OnBackPressed()
        {
            var navigation = _application?.NavigationProxy;
            var page = navigation?.ModalStack.LastOrDefault() ?? _application?.MainPage;
            if (page != null && page.SendBackButtonPressed())
            {
                return;
            }
            if (navigation != null && navigation.ModalStack.Count > 0)
            {
                _ = navigation.PopModalAsync();
                return;
            }
            base.OnBackPressed();
        }

        private void StartApplication()
        {
            if (_application == null)
            {
                return;
            }
            if (_applicationStarted)
            {
                _application.SendResume();
            }
            else
            {
                _applicationStarted = true;
                _application.SendStart();
            }
        }
    }
}
